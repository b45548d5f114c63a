// Stand-in for NModbus4 (not served by a registry): the data part of Modbus messages.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Modbus.Data
{
    public interface IModbusMessageDataCollection
    {
        /// <summary>The data as it goes on the wire.</summary>
        byte[] NetworkBytes { get; }

        byte ByteCount { get; }
    }

    /// <summary>16-bit registers, each sent high byte first.</summary>
    public class RegisterCollection : Collection<ushort>, IModbusMessageDataCollection
    {
        public RegisterCollection(params ushort[] registers) : base(registers.ToList())
        {
        }

        public byte[] NetworkBytes => this.SelectMany(r => new[] {(byte) (r >> 8), (byte) r}).ToArray();

        public byte ByteCount => (byte) (Count * 2);
    }

    /// <summary>Coils or discrete inputs, packed eight to a byte, lowest address in bit 0.</summary>
    public class DiscreteCollection : Collection<bool>, IModbusMessageDataCollection
    {
        public DiscreteCollection(params bool[] bits) : base(bits.ToList())
        {
        }

        public DiscreteCollection(byte[] bytes) : this(Unpack(bytes))
        {
        }

        public byte[] NetworkBytes
        {
            get
            {
                var bytes = new byte[ByteCount];
                for (var i = 0; i < Count; i++)
                    if (this[i])
                        bytes[i / 8] |= (byte) (1 << (i % 8));
                return bytes;
            }
        }

        public byte ByteCount => (byte) ((Count + 7) / 8);

        private static bool[] Unpack(IEnumerable<byte> bytes) =>
            bytes.SelectMany(b => Enumerable.Range(0, 8).Select(i => (b & (1 << i)) != 0)).ToArray();
    }
}
