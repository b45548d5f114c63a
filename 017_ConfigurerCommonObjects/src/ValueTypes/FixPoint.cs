/*
 * Fixed-point number meaning Value times ten to the power PointPosition, serialized by data
 * contract. Equals and GetHashCode compare the raw fields, while CompareTo compares the numeric
 * values, so (10, 0) and (1, 1) compare as 0 yet are not Equal. ToString spells out the value with
 * current-culture digits and decimal separator.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;

namespace Configurer.CommonObjects.ValueTypes
{
    [DataContract]
    public struct FixPoint : IComparable
    {
        public FixPoint(long value, int pointPosition) : this()
        {
            Value = value;
            PointPosition = pointPosition;
        }

        [DataMember]
        public long Value { get; set; }

        [DataMember]
        public int PointPosition { get; private set; }

        public override bool Equals(object obj)
        {
            if (!(obj is FixPoint))
                return false;

            return Equals((FixPoint)obj);
        }

        public bool Equals(FixPoint other)
        {
            return Value == other.Value && PointPosition == other.PointPosition;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (Value.GetHashCode() * 397) ^ PointPosition;
            }
        }

        /// <summary>
        /// An argument that is not a FixPoint makes the unboxing cast throw.
        /// </summary>
        public int CompareTo(object obj)
        {
            var anotherFixPoint = (FixPoint)obj;

            // With equal positions the longs compare exactly, and exactly one of the three
            // branches returns.
            if (PointPosition == anotherFixPoint.PointPosition)
            {
                if (Value == anotherFixPoint.Value)
                {
                    return 0;
                }

                if (Value < anotherFixPoint.Value)
                {
                    return -1;
                }

                if (Value > anotherFixPoint.Value)
                {
                    return 1;
                }
            }
            else
            {
                // Different positions are compared as doubles: (10, 0) and (1, 1) both give 10 and
                // return 0, but magnitudes above 2^53 can lose precision.
                var first = Value * Math.Pow(10, PointPosition);
                var second = anotherFixPoint.Value * Math.Pow(10, anotherFixPoint.PointPosition);
                if (first < second)
                {
                    return -1;
                }

                if (first > second)
                {
                    return 1;
                }
            }

            return 0;
        }

        public override string ToString()
        {
            // A positive position appends that many zeros: (12, 3) gives "12000", and a negative
            // Value keeps its sign, so (-12, 2) gives "-1200".
            if (PointPosition > 0)
            {
                var builder = new StringBuilder();
                for (var i = 0; i < PointPosition; i++)
                {
                    builder.Append("0");
                }

                return $"{Value.ToString(CultureInfo.CurrentCulture)}{builder}";
            }

            if (PointPosition < 0)
            {
                // The digits are placed without the sign, which is put back in front at the end.
                var valueStr = Math.Abs(Value).ToString(CultureInfo.CurrentCulture);
                var sign = Value < 0 ? CultureInfo.CurrentCulture.NumberFormat.NegativeSign : string.Empty;

                if (valueStr.Length > Math.Abs(PointPosition))
                {
                    // Enough digits: the separator goes PointPosition places from the end. (1234,
                    // -2) gives "12.34" and (-1234, -2) gives "-12.34" in an invariant-style culture.
                    return sign +
                           valueStr.Insert(
                               valueStr.Length + PointPosition,
                               CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }


                // With too few digits, the value is padded with leading zeros after "0" and the
                // separator. (5, -3) gives "0.005" and (-12, -2) gives "-0.12" in an
                // invariant-style culture.
                var builder = new StringBuilder();
                builder.Append(
                    "0" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                // The zero count is the digit shortfall: one digit at position -3 needs 2 zeros.
                for (var i = 0; i < Math.Abs(valueStr.Length + PointPosition); i++)
                {
                    builder.Append("0");
                }

                return $"{sign}{builder}{valueStr}";
            }

            // Position 0 prints the plain integer.
            return Value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
