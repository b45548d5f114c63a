/*
 * Builds and checks the ASCII hex frames that both protocols send. Encode appends a big-endian CRC
 * to the packet and writes every byte as hex between '#' and the end byte. Decode reverses these
 * steps and verifies the CRC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TransportLevel
{
    /// <summary>
    /// Wire form shared by protocol and loader frames: '#', every byte as two upper-case hex
    /// digits, then the end byte; CRC-16/CCITT-FALSE over the packet.
    /// </summary>
    internal static class WireFrame
    {
        public const byte Start = (byte) '#';

        public static ushort Crc16(IEnumerable<byte> data)
        {
            // CRC-16/CCITT-FALSE: the initial value is 0xFFFF, the polynomial is 0x1021, bits are
            // processed high first, and there is no final XOR.
            ushort crc = 0xFFFF;
            foreach (var b in data)
            {
                crc ^= (ushort) (b << 8);
                for (var i = 0; i < 8; i++)
                    crc = (crc & 0x8000) != 0 ? (ushort) ((crc << 1) ^ 0x1021) : (ushort) (crc << 1);
            }

            return crc;
        }

        public static byte[] Encode(IEnumerable<byte> packet, byte endByte)
        {
            var bytes = packet.ToList();
            var crc = Crc16(bytes);
            // The CRC goes high byte first, so a CRC of 0x29B1 appears in the text as 29B1.
            bytes.Add((byte) (crc >> 8));
            bytes.Add((byte) crc);
            var text = new StringBuilder("#");
            foreach (var b in bytes)
                text.Append(b.ToString("X2"));
            return Encoding.ASCII.GetBytes(text.ToString()).Concat(new[] {endByte}).ToArray();
        }

        /// <summary>The packet without its CRC; FormatException for a damaged frame.</summary>
        public static byte[] Decode(IList<byte> wire, byte endByte)
        {
            // Bytes before the first '#' are skipped, and the characters between '#' and the final
            // end byte must be an even number of hex digits.
            var start = wire.IndexOf(Start);
            if (start < 0 || wire.Count < start + 2 || wire[wire.Count - 1] != endByte || (wire.Count - start - 2) % 2 != 0)
                throw new FormatException("Damaged frame.");
            var text = Encoding.ASCII.GetString(wire.Skip(start + 1).Take(wire.Count - start - 2).ToArray());
            var bytes = new byte[text.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
            // The frame must hold at least the two CRC bytes, and the CRC is computed over every
            // byte before them.
            if (bytes.Length < 2 || Crc16(bytes.Take(bytes.Length - 2)) != ((bytes[bytes.Length - 2] << 8) | bytes[bytes.Length - 1]))
                throw new FormatException("Frame with a wrong CRC.");
            return bytes.Take(bytes.Length - 2).ToArray();
        }
    }
}
