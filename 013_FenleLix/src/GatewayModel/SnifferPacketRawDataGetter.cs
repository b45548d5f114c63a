/*
 * Returns the raw frame bytes of a packet that carries Modbus data; any other packet type gets a
 * new empty array instead of null.
 */
using CommonMxCommunication.DeviceStructs.Sniffer;
using Configurer.CommonObjects.GatewayClasses;

namespace FenleLix.GatewayModel
{
    public static class SnifferPacketRawDataGetter
    {
        public static byte[] GetRawData(ISnifferPacket snifferPacket)
        {
            if (snifferPacket is SnifferPacketWithModbusData snifferPacketWithModbusData)
                return snifferPacketWithModbusData.ModbusFrameRawData;

            return new byte[0];
        }
    }
}
