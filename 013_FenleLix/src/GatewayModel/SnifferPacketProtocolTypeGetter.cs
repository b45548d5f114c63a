/*
 * Builds a "source -> destination" protocol label for a sniffer packet from the two protocol codes
 * in its route note, with the order reversed for responses.
 */
using CommonMxCommunication.DeviceStructs.Sniffer;
using Configurer.CommonObjects.GatewayClasses;
using FenleLix.Localization.Properties;

namespace FenleLix.GatewayModel
{
    public class SnifferPacketProtocolTypeGetter
    {
        public static string GetProtocolType(ISnifferPacket snifferPacket)
        {
            if (snifferPacket is InitialRequestFromSourceSnifferPacket initialRequestFromSourceSnifferPacket)
                return GetProtocolName(initialRequestFromSourceSnifferPacket.SnifferRouteNote.ProtocolIn) + " -> " +
                       GetProtocolName(initialRequestFromSourceSnifferPacket.SnifferRouteNote.ProtocolOut);

            // Responses print ProtocolOut first: a note with ProtocolIn 1 and ProtocolOut 2 shows
            // the ModbusRtu text, then the ModbusAscii text.
            if (snifferPacket is ReceiverResponseSnifferPacket receiverResponseSnifferPacket)
                return GetProtocolName(receiverResponseSnifferPacket.SnifferRouteNote.ProtocolOut) + " -> " +
                       GetProtocolName(receiverResponseSnifferPacket.SnifferRouteNote.ProtocolIn);

            return string.Empty;
        }

        /// <summary>
        /// Code 0 and any code above 3 give an empty name, so either side of the arrow can be
        /// blank.
        /// </summary>
        private static string GetProtocolName(byte protocolType)
        {
            switch (protocolType)
            {
                case 0: return string.Empty;
                case 1: return Resources.ModbusAscii;
                case 2: return Resources.ModbusRtu;
                case 3: return Resources.ModbusPdu;

                default:
                    return string.Empty;
            }
        }
    }
}
