/*
 * Turns a parameter value into a one-byte frame field and back, using the single shared Instance.
 */
using System;
using System.Globalization;

namespace TransportLevel.Converters
{
    /// <summary>
    /// Значение в один байт.
    /// </summary>
    [Serializable]
    public sealed class ByteValueConverter : IValueConverter
    {
        public static readonly ByteValueConverter Instance = new ByteValueConverter();

        private ByteValueConverter()
        {
        }

        public byte[] ConvertFrom(object value)
        {
            // Convert.ToByte throws OverflowException for a value outside 0 to 255, such as 300,
            // instead of truncating it.
            return new[] {Convert.ToByte(value, CultureInfo.InvariantCulture)};
        }

        public object ConvertTo(object data)
        {
            // Data that is not a byte array makes this cast throw InvalidCastException.
            var bytes = (byte[]) data;
            if (bytes.Length != 1)
                throw new FormatException("A byte value takes one byte.");
            return bytes[0];
        }
    }
}
