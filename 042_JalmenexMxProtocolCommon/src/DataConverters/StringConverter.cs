/*
 * Turns a fixed run of Modbus registers into Windows-1251 text and back, two bytes per register;
 * reading strips trailing NULs and spaces, and writing pads with zeros or cuts to registerCount ×
 * 2 bytes, so null writes all zeros.
 */
using System.Linq;
using System.Text;

namespace Jalmenex.MxProtocolCommon.DataConverters
{
    /// <summary>
    /// Строка в кодировке 1251 фиксированной длины в регистрах, дополненная нулями.
    /// </summary>
    public class StringConverter : IModbusValueConverter<string>
    {
        private readonly int _registerCount;

        public StringConverter(int registerCount)
        {
            _registerCount = registerCount;
        }

        public string Convert(byte[] rawValue)
        {
            return Encoding.GetEncoding(1251).GetString(rawValue).TrimEnd('\0', ' ');
        }

        public byte[] ConvertBack(string value)
        {
            var bytes = Encoding.GetEncoding(1251).GetBytes(value ?? string.Empty);
            // With 3 registers, "AB" gives the six bytes 41 42 00 00 00 00.
            return bytes.Concat(Enumerable.Repeat((byte) 0, _registerCount * 2)).Take(_registerCount * 2).ToArray();
        }
    }
}
