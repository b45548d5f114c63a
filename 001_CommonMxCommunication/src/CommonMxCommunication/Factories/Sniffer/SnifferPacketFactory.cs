/*
 * Checks that a raw sniffer packet is at least a header long, then picks the packet class from the
 * type code in its first byte. Only the interception settings and the two Modbus data packet types
 * read anything beyond the type.
 */
using System;
using CommonMxCommunication.DeviceStructs.Sniffer;
using Configurer.CommonObjects.GatewayClasses;

namespace CommonMxCommunication.Factories.Sniffer
{
    /// <summary>
    /// Reads a packet received from the gateway's sniffer into its class by the type in its header.
    /// </summary>
    public static class SnifferPacketFactory
    {
        public static ISnifferPacket DecryptPacket(byte[] packet)
        {
            if (packet == null || packet.Length < SnifferHeaderPacket.Size)
                throw new ArgumentException("The packet is shorter than its header.", nameof(packet));

            switch ((SnifferPacketType)packet[0])
            {
                case SnifferPacketType.HeartBeat:
                    return new HeartBeatSnifferPacket();
                case SnifferPacketType.StopExchange:
                    return new StopExchangeSnifferPacket();
                case SnifferPacketType.InterceptionSettings:
                    // The mask is taken from bytes 4 to 7 in the machine's byte order. A packet
                    // shorter than 8 bytes gets mask 0 instead of failing.
                    return new InterceptionSettingsSnifferPacket { InterceptionMask = packet.Length >= 8 ? BitConverter.ToUInt32(packet, 4) : 0 };
                // A data packet that fails HasMinimalLength does not match this case. It falls to
                // default and is rejected like an unknown type.
                case SnifferPacketType.InitialRequestFromSource when SnifferPacketWithModbusData.HasMinimalLength(packet):
                    return new InitialRequestFromSourceSnifferPacket(packet);
                case SnifferPacketType.ReceiverResponse when SnifferPacketWithModbusData.HasMinimalLength(packet):
                    return new ReceiverResponseSnifferPacket(packet);
                default:
                    // The message carries the numeric type code, so a rejected packet can be
                    // identified from the exception.
                    throw new ArgumentException("Unknown sniffer packet " + packet[0] + ".", nameof(packet));
            }
        }
    }
}
