/*
 * Turns a sniffer packet's route note into display labels for the interface the packet came in on
 * and the one it left by. Requests use the In fields for the incoming side and the Out fields for
 * the outgoing side, and responses use them the other way round. A route value below 256 is looked
 * up as an interface mask, and a larger one is shown as an Ethernet IPv4 address.
 */
using CommonMxCommunication.DeviceStructs.Sniffer;
using Configurer.CommonObjects.GatewayClasses;
using Adjustment.ModbusConfigurations.Frames;
using FenleLix.Localization.Properties;
using System;
using System.Linq;
using System.Net;

namespace FenleLix.GatewayModel
{
    public static class SnifferPacketInterfaceMaskGetter
    {
        public static string GetInterfaceIn(ISnifferPacket snifferPacket)
        {
            if (snifferPacket is InitialRequestFromSourceSnifferPacket initialRequestFromSourceSnifferPacket)
            {
                if (initialRequestFromSourceSnifferPacket.SnifferRouteNote.MaskAddressIn < 256)
                    return GetInterfaceMask(MessageType.Request, initialRequestFromSourceSnifferPacket.SnifferRouteNote.MaskAddressIn, initialRequestFromSourceSnifferPacket.SnifferRouteNote.SlaveIdIn);

                // BitConverter gives the bytes in machine order, and reversing them on a
                // little-endian machine puts the high byte first: 0xC0A80001 gives 01 00 A8 C0,
                // which reversed is C0 A8 00 01 and shows as 192.168.0.1.
                var ipAddress = new IPAddress(BitConverter.GetBytes(initialRequestFromSourceSnifferPacket.SnifferRouteNote.MaskAddressIn).Reverse().ToArray());
                return Resources.UniversalGateway_Ethernet + ": " + ipAddress;
            }

            // For a response the incoming side is read from the route's Out field, so the labels
            // follow the response's own direction.
            if (snifferPacket is ReceiverResponseSnifferPacket receiverResponseSnifferPacket)
            {
                if (receiverResponseSnifferPacket.SnifferRouteNote.MaskAddressOut < 256)
                    return GetInterfaceMask(MessageType.Response, receiverResponseSnifferPacket.SnifferRouteNote.MaskAddressOut, receiverResponseSnifferPacket.SnifferRouteNote.SlaveIdOut);

                var ipAddress = new IPAddress(BitConverter.GetBytes(receiverResponseSnifferPacket.SnifferRouteNote.MaskAddressOut).Reverse().ToArray());
                return Resources.UniversalGateway_Ethernet + ": " + ipAddress;
            }

            // Packet types other than the two handled here give an empty label.
            return string.Empty;
        }

        public static string GetInterfaceOut(ISnifferPacket snifferPacket)
        {
            if (snifferPacket is InitialRequestFromSourceSnifferPacket initialRequestFromSourceSnifferPacket)
            {
                // Passing isInInterface false makes an RS485 mask report the opposite Master/Slave
                // role from the one the incoming side reports.
                if (initialRequestFromSourceSnifferPacket.SnifferRouteNote.MaskAddressOut < 256)
                    return GetInterfaceMask(MessageType.Request, initialRequestFromSourceSnifferPacket.SnifferRouteNote.MaskAddressOut, initialRequestFromSourceSnifferPacket.SnifferRouteNote.SlaveIdOut, false);
                var ipAddress = new IPAddress(BitConverter.GetBytes(initialRequestFromSourceSnifferPacket.SnifferRouteNote.MaskAddressOut).Reverse().ToArray());
                return Resources.UniversalGateway_Ethernet + ": " + ipAddress;
            }

            if (snifferPacket is ReceiverResponseSnifferPacket receiverResponseSnifferPacket)
            {
                if (receiverResponseSnifferPacket.SnifferRouteNote.MaskAddressIn < 256)
                    return GetInterfaceMask(MessageType.Response, receiverResponseSnifferPacket.SnifferRouteNote.MaskAddressIn, receiverResponseSnifferPacket.SnifferRouteNote.SlaveIdIn, false);
                var ipAddress = new IPAddress(BitConverter.GetBytes(receiverResponseSnifferPacket.SnifferRouteNote.MaskAddressIn).Reverse().ToArray());
                return Resources.UniversalGateway_Ethernet + ": " + ipAddress;
            }

            return string.Empty;
        }

        /// <summary>
        /// Matches the whole mask value against a fixed list rather than testing bits. A combined
        /// value such as 33 or 96 falls to default and gives an empty label, and so do 0 and any
        /// odd value above 1.
        /// </summary>
        private static string GetInterfaceMask(MessageType messageType, uint mask, int slaveId = 0, bool isInInterface = true)
        {
            switch (mask)
            {
                case 0:
                    return string.Empty;
                case 1:
                    return Resources.Usb;
                // Every even value from 2 to 30 maps to the same Ethernet master label.
                case 2:
                case 4:
                case 6:
                case 8:
                case 10:
                case 12:
                case 14:
                case 16:
                case 18:
                case 20:
                case 22:
                case 24:
                case 26:
                case 28:
                case 30:
                    return Resources.UniversalGateway_Ethernet + ": " + Resources.Master;
                case 32:
                    return Resources.JalmenexCloud;

                case 64:
                case 128:
                case 192:
                    // The RS485 role depends on side and message type: an incoming request or an
                    // outgoing response is Master, and an incoming response or an outgoing request
                    // is Slave.
                    if (isInInterface)
                    {
                        if (messageType != MessageType.Request)
                        {
                            return Resources.UniversalGateway_Rs485 + ": " + Resources.Slave;
                        }

                        return Resources.UniversalGateway_Rs485 + ": " + Resources.Master;
                    }

                    if (messageType != MessageType.Request)
                    {
                        return Resources.UniversalGateway_Rs485 + ": " + Resources.Master;
                    }

                    return Resources.UniversalGateway_Rs485 + ": " + Resources.Slave;
                default:
                    return string.Empty;
            }
        }
    }
}
