/*
 * Checks equality, hashing, cloning, comparison and null values of the value wrappers for numbers,
 * strings and IP addresses. A value of a different wrapper type or a different generic argument is
 * neither equal nor of the same type.
 */
using System;
using System.Net;
using PluginsCommonAccessLibrary.BaseValueTypes;
using Xunit;

namespace Plugins.Tests
{
    public class TypedValueTests
    {
        [Fact]
        public void NumericValuesCompareByNumberAndRefuseOtherTypes()
        {
            var five = new NumericValue<int>(5);
            Assert.Equal(new NumericValue<int>(5), five);
            Assert.Equal(five.GetHashCode(), new NumericValue<int>(5).GetHashCode());
            Assert.Equal(five, five.Clone());
            // The null value of NumericValue<int> holds 0. CompareTo accepts a raw int but throws
            // ArgumentException for a string.
            Assert.Equal(0, ((NumericValue<int>)five.NullValue).ModelTypeValue);
            Assert.True(five.CompareTo(7) < 0);
            Assert.True(five.CompareType(new NumericValue<int>(1)));

            // Long 5 has the same number but a different generic argument, so it is neither the
            // same type nor equal. A bare int 5 is not equal either.
            Assert.False(five.CompareType(new NumericValue<long>(5)));
            Assert.False(five.Equals(new NumericValue<long>(5)));
            Assert.False(five.Equals(5));
            Assert.Throws<ArgumentException>(() => five.CompareTo("5"));
        }

        [Fact]
        public void StringValuesCompareCaseSensitiveTextAndEmptyIsTheNullValue()
        {
            var text = new StringValue("Abc");
            Assert.Equal(new StringValue("Abc"), text.Clone());
            // Text comparison is case-sensitive. The empty-string null value differs from a
            // StringValue made from null, while two values made from null are equal.
            Assert.NotEqual(new StringValue("abc"), text);
            Assert.Equal(string.Empty, text.NullValue.ModelValue);
            Assert.NotEqual(text.NullValue, new StringValue(null));
            Assert.Equal(new StringValue(null), new StringValue(null));
            Assert.False(text.CompareType(new NumericValue<int>(1)));
        }

        [Fact]
        public void IpValuesCompareByAddressAndCloneIntoANewAddress()
        {
            var ip = new IpValue(IPAddress.Parse("127.0.0.1"));
            var clone = (IpValue)ip.Clone();
            Assert.Equal(ip, clone);
            // Clone makes a new IPAddress, so the copy and the original share no address instance.
            Assert.NotSame(ip.ModelValue, clone.ModelValue);
            Assert.NotEqual(new IpValue(IPAddress.Parse("127.0.0.2")), ip);
            Assert.Equal(IPAddress.None, ip.NullValue.ModelValue);
            Assert.False(ip.CompareType(new StringValue("127.0.0.1")));
        }
    }
}
