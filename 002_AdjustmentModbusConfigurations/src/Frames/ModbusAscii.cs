/*
 * Decodes a captured Modbus ASCII frame. The text becomes bytes from hex digit pairs, and the last
 * byte is taken as the LRC. Only when the LRC matches the other bytes are they passed to
 * ModbusFrameReader; otherwise the constructor returns early and ModbusMessage stays null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Adjustment.ModbusConfigurations.Interfaces;
using Modbus.Message;
using Modbus.Utility;

namespace Adjustment.ModbusConfigurations.Frames
{
    /// <summary>
    /// ASCII frame: ':' then slave address, function code, data and the LRC as hex digit pairs,
    /// then CR LF.
    /// </summary>
    public class ModbusAscii : IModbusFrame
    {
        public ModbusAscii(byte[] rawData, MessageType messageType)
        {
            // Null input is read as empty. Whitespace, including the closing CR LF, is trimmed
            // before the colon is removed, so ":01030000000AF2\r\n" becomes "01030000000AF2".
            var text = Encoding.ASCII.GetString(rawData ?? new byte[0]).Trim().TrimStart(':');
            // Six digits hold the three bytes needed at least (address, function and LRC), and the
            // count must be even to split into pairs.
            if (text.Length < 6 || text.Length % 2 != 0)
                return;
            byte[] bytes;
            try
            {
                bytes = Enumerable.Range(0, text.Length / 2)
                    .Select(i => byte.Parse(text.Substring(i * 2, 2), NumberStyles.HexNumber)).ToArray();
            }
            catch (FormatException)
            {
                return;
            }

            // The LRC covers address, function code and data, but not itself.
            var frame = bytes.Take(bytes.Length - 1).ToArray();
            Lrc = bytes[bytes.Length - 1];
            if (ModbusUtility.CalculateLrc(frame) == Lrc)
                ModbusMessage = ModbusFrameReader.Read(frame, messageType);
        }

        public byte Lrc { get; }

        public IModbusMessage ModbusMessage { get; }
    }
}
