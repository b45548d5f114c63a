/*
 * Returns the parsed Modbus frame of a packet that carries Modbus data and null for any other
 * packet type, so callers need a null check before they use the result.
 */
using CommonMxCommunication.DeviceStructs.Sniffer;
using Configurer.CommonObjects.GatewayClasses;
using Adjustment.ModbusConfigurations.Interfaces;

namespace FenleLix.GatewayModel
{
    public static class SnifferPacketModbusFrameGetter
    {
        public static IModbusFrame GetModbusFrame(ISnifferPacket snifferPacket)
        {
            if (snifferPacket is SnifferPacketWithModbusData snifferPacketWithModbusData)
                return snifferPacketWithModbusData.ModbusFrame;

            return null;
        }
    }
}
