/*
 * Maps a raw value to an IPAddress and back, reversing byte order both ways so the first raw byte
 * becomes the last octet.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using FenleLix.Localization.Properties;

namespace CommonMxCommunication.Converters
{
    [DataContract]
    public class IpAddressConverter : BaseSimpleTypeConverter
    {
        public override object Convert(byte[] rawValue)
        {
            return new IPAddress(Enumerable.Reverse(rawValue).ToArray());
        }

        public override byte[] ConvertBack(object value)
        {
            return Enumerable.Reverse(((IPAddress) value).GetAddressBytes()).ToArray();
        }

        public override string ValueType
        {
            // Reports the value as a 32-bit unsigned number whatever the raw length.
            get { return Resources.ConfigurationProtocol_UnsignedValueType + " 32"; }
        }
    }
}
