/*
 * Shows raw bytes as dash-separated hex pairs such as "01-AB-FF". Writing back is not supported,
 * so such values are read-only.
 */
using System;
using System.Runtime.Serialization;

namespace CommonMxCommunication.Converters
{
    [DataContract]
    public class StreamConveter : BaseSimpleTypeConverter
    {
        public override object Convert(byte[] rawValue)
        {
            return BitConverter.ToString(rawValue);
        }

        public override byte[] ConvertBack(object value)
        {
            throw new NotSupportedException();
        }

        public override string ValueType => string.Empty;
    }
}
