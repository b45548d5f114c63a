/*
 * Turns address, function code and data, already stripped of the checksum, into an NModbus message
 * object. The caller's MessageType decides between request and response parsing.
 */
using System;
using Adjustment.ModbusConfigurations.DeviceStructs;
using Modbus.Message;

namespace Adjustment.ModbusConfigurations.Frames
{
    internal static class ModbusFrameReader
    {
        /// <summary>
        /// Reads slave address, function code and data; null when the frame is no Modbus message.
        /// </summary>
        internal static IModbusMessage Read(byte[] frame, MessageType messageType)
        {
            try
            {
                // A response function code above 0x80 marks an exception response, for example
                // 0x83 after a failed holding register read.
                if (messageType == MessageType.Response && frame[1] > 0x80)
                    return ModbusMessageFactory.CreateModbusMessage<ModbusError>(frame);
                return messageType == MessageType.Request
                    ? ModbusMessageFactory.CreateModbusRequest(frame)
                    : ModbusMessageFactory.CreateModbusResponse(frame);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                // Parsing failures of these three kinds become null, so the frame simply carries
                // no message.
                return null;
            }
        }
    }
}
