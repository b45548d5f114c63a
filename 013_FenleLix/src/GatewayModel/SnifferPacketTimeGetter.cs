/*
 * Turns a packet's device timestamp in milliseconds into wall-clock time by tying the device clock
 * to the computer clock at the first packet. The two anchors are shared static state, so a capture
 * must pass isFirstPacket true before any later packets.
 */
using CommonMxCommunication.DeviceStructs.Sniffer;
using Configurer.CommonObjects.GatewayClasses;
using System;

namespace FenleLix.GatewayModel
{
    public static class SnifferPacketTimeGetter
    {
        public static DateTime ComputerStartDateTime { get; set; }

        public static TimeSpan DeviceStartDateTime { get; set; }

        public static string GetTime(ISnifferPacket snifferPacket, bool isFirstPacket)
        {
            if (snifferPacket is SnifferPacketWithModbusData snifferPacketWithModbusData)
            {
                if (isFirstPacket)
                {
                    ComputerStartDateTime = DateTime.Now;
                    DeviceStartDateTime = TimeSpan.FromMilliseconds(snifferPacketWithModbusData.SystemTime);
                }
                // Example: a first packet with SystemTime 5000 read at 10:00:00.000 and a later
                // one with 6500 show 10:00:01.500; the date is dropped.
                return (ComputerStartDateTime - DeviceStartDateTime +
                        TimeSpan.FromMilliseconds(snifferPacketWithModbusData.SystemTime)).ToString(
                        "HH:mm:ss.fff");
            }

            return string.Empty;
        }
    }
}
