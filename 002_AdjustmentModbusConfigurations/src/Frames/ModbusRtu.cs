/*
 * Checks a captured Modbus RTU frame by its trailing CRC-16 and, when the CRC matches, passes the
 * bytes before it to ModbusFrameReader. Short or corrupted frames leave ModbusMessage null.
 */
using System.Linq;
using Adjustment.ModbusConfigurations.Interfaces;
using Modbus.Message;
using Modbus.Utility;

namespace Adjustment.ModbusConfigurations.Frames
{
    /// <summary>
    /// RTU frame: slave address, function code, data and the CRC-16, low byte first.
    /// </summary>
    public class ModbusRtu : IModbusFrame
    {
        public ModbusRtu(byte[] rawData, MessageType messageType)
        {
            // Four bytes are the least that holds address, function code and the two CRC bytes.
            if (rawData == null || rawData.Length < 4)
                return;
            var frame = rawData.Take(rawData.Length - 2).ToArray();
            // The low byte comes first, so trailing bytes 0x85 0xC5 give 0xC585.
            Crc = (ushort) (rawData[rawData.Length - 2] | (rawData[rawData.Length - 1] << 8));
            // The computed CRC bytes are compared with the two raw trailing bytes in line order.
            if (ModbusUtility.CalculateCrc(frame).SequenceEqual(rawData.Skip(frame.Length)))
                ModbusMessage = ModbusFrameReader.Read(frame, messageType);
        }

        public ushort Crc { get; }

        public IModbusMessage ModbusMessage { get; }
    }
}
