using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TransportLevel.Converters;

namespace TransportLevel
{
    /// <summary>
    /// Протокол Jalmenex: кодирование запросов к параметрам прибора и разбор ответов.
    /// Packet: flags (bit0 read, bit1 index, bit2 error, bit3 11-bit address), address (1 or 2
    /// bytes), name hash (2), index (2, when bit1), data length (1), data, CRC (2).
    /// </summary>
    public class JalmenexProtocol
    {
        public const byte EndByte = 13;

        private const byte ReadFlag = 0x01;
        private const byte IndexFlag = 0x02;
        private const byte ErrorFlag = 0x04;
        private const byte LongAddressFlag = 0x08;

        /// <summary>Hash of a parameter name: CRC-16/CCITT-FALSE over its lower-case ASCII bytes.</summary>
        public int GetHash(string name)
        {
            return WireFrame.Crc16(Encoding.ASCII.GetBytes(name.ToLowerInvariant()));
        }

        public IEnumerable<byte> CodeInData(int hash, object value, bool hasIndex, int index, int address,
            IValueConverter converter, ReadWriteMode mode)
        {
            var data = mode == ReadWriteMode.Write ? converter.ConvertFrom(value) : new byte[0];
            if (data.Length > byte.MaxValue)
                throw new ArgumentException("The value is too long for one frame.", nameof(value));
            var longAddress = address > byte.MaxValue;
            var packet = new List<byte>
            {
                (byte) ((mode == ReadWriteMode.Read ? ReadFlag : 0) | (hasIndex ? IndexFlag : 0) | (longAddress ? LongAddressFlag : 0))
            };
            if (longAddress)
                packet.Add((byte) ((address >> 8) & 0x07));
            packet.Add((byte) address);
            packet.Add((byte) (hash >> 8));
            packet.Add((byte) hash);
            if (hasIndex)
            {
                packet.Add((byte) (index >> 8));
                packet.Add((byte) index);
            }

            packet.Add((byte) data.Length);
            packet.AddRange(data);
            return WireFrame.Encode(packet, EndByte);
        }

        /// <summary>
        /// The data bytes of the device's answer to the parameter; ErrorParameterException for an
        /// error answer, InvalidOperationException for a damaged answer or one about another parameter.
        /// </summary>
        public object DecodeOutData(IList<byte> answer, int hash, bool hasIndex)
        {
            byte[] packet;
            try
            {
                packet = WireFrame.Decode(answer, EndByte);
            }
            catch (FormatException e)
            {
                throw new InvalidOperationException(e.Message, e);
            }

            var flags = packet[0];
            var position = (flags & LongAddressFlag) != 0 ? 3 : 2;
            var answerHash = (packet[position] << 8) | packet[position + 1];
            position += 2 + ((flags & IndexFlag) != 0 ? 2 : 0);
            if (answerHash != (hash & 0xFFFF) || ((flags & IndexFlag) != 0) != hasIndex || packet.Length < position + 1
                || packet.Length != position + 1 + packet[position])
                throw new InvalidOperationException("The answer does not belong to the request.");
            var data = packet.Skip(position + 1).ToArray();
            if ((flags & ErrorFlag) != 0)
                throw new ErrorParameterException(data.Length > 0 ? data[0] : 0);
            return data;
        }
    }
}
