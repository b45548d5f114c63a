// Stand-in for the sniffer of an Mx universal gateway, on top of the Modbus device stand-in. On its
// serial line it takes the sniffer's packets besides Modbus frames: a packet starts with a
// four-byte header (type, a zero byte, the whole length as a little-endian UInt16), which no
// Modbus frame does (function 0). An interception settings packet (type 2) is acknowledged with
// its header and starts the interception, a heartbeat (1) is answered with one, a stop (3) ends it.
// While intercepting, every exchange the device serves on another link is passed on the line as a
// request (0x10) and a response (0x11) packet: route note (interface masks in and out, Ethernet 2
// and RS-485 64; slave ids; protocols, 2 RTU), error code 0, device time in ms, then the frame in RTU.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace ModbusDevice
{
    public sealed partial class ModbusDeviceStandIn
    {
        private SerialPort _snifferLine;

        /// <summary>Takes a sniffer packet from the start of the frame; false while it is not one or not complete.</summary>
        private bool SnifferPacket(SerialPort port, List<byte> frame)
        {
            if (frame.Count < 4 || frame[1] != 0 || frame[0] < 1 || frame[0] > 3 || frame.Count < BitConverter.ToUInt16(frame.ToArray(), 2))
                return false;
            lock (port)
            {
                if (frame[0] == 3)
                    _snifferLine = null;
                else
                    port.Write(new[] {frame[0], (byte) 0, (byte) 4, (byte) 0}, 0, 4);
                if (frame[0] == 2)
                    _snifferLine = port;
            }
            return true;
        }

        private void Intercept(object link, byte[] request, byte[] answer)
        {
            var line = _snifferLine;
            if (line == null || link == line || answer == null)
                return;
            var time = BitConverter.GetBytes((uint) Environment.TickCount);
            var packets = new[] {(type: (byte) 0x10, frame: request), (type: (byte) 0x11, frame: answer)}.SelectMany(p =>
            {
                var body = BitConverter.GetBytes(2u).Concat(BitConverter.GetBytes(64u)).Concat(new[] {request[0], request[0], (byte) 2, (byte) 2, (byte) 0})
                    .Concat(time).Concat(p.frame).Concat(Crc(p.frame)).ToArray();
                return new[] {p.type, (byte) 0}.Concat(BitConverter.GetBytes((ushort) (body.Length + 4))).Concat(body);
            }).ToArray();
            lock (line)
                line.Write(packets, 0, packets.Length);
        }
    }
}
