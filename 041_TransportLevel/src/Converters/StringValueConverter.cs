/*
 * Turns parameter values into code page 1251 text bytes and back, using the single shared
 * Instance.
 */
using System;
using System.Text;

namespace TransportLevel.Converters
{
    /// <summary>
    /// Строка в кодировке 1251.
    /// </summary>
    [Serializable]
    public sealed class StringValueConverter : IValueConverter
    {
        public static readonly StringValueConverter Instance = new StringValueConverter();

        private StringValueConverter()
        {
        }

        public byte[] ConvertFrom(object value)
        {
            // A null value is encoded as zero bytes.
            return Encoding.GetEncoding(1251).GetBytes(Convert.ToString(value) ?? string.Empty);
        }

        public object ConvertTo(object data)
        {
            // Trailing NUL characters are trimmed, so a zero-padded field yields only its text.
            return Encoding.GetEncoding(1251).GetString((byte[]) data).TrimEnd('\0');
        }
    }
}
