/*
 * Assembles, in memory, a device program image whose parameter tree is described by calls to
 * Folder and Parameter, and returns it from Program. Folder and Parameter append to lists that
 * share indexes: each node record points to its property and descriptor by their position. The
 * calls must therefore come in tree order, with Folder's callback adding the children between the
 * folder's record and its closing byte. Program turns the lists into length-prefixed blocks, puts
 * the container table and header in front and writes the CRC last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Helpers;

namespace Mx.Tests
{
    /// <summary>
    /// Builds a device program image in the layout 001 reads: program header with the container
    /// table, storage container header, properties, nodes, descriptors and strings, then the CRC.
    /// One-byte properties, node values and descriptors; every node closes with 0xFF.
    /// </summary>
    internal sealed class MxImage
    {
        /// <summary>Another tree: the root holds one parameter and no folders.</summary>
        public static MxImage Flat(string root)
        {
            var image = new MxImage();
            image.Folder(0x0100, root, () => image.Parameter(ValueTypes.Unsigned, 2, "Address", 0x10, Mod(ModificatorsValues.DefaultValue, 1, 0)));
            return image;
        }

        private readonly List<byte[]> _properties = new List<byte[]>();
        private readonly List<byte[]> _descriptors = new List<byte[]>();
        private readonly List<byte> _nodes = new List<byte>();
        private readonly List<string> _strings = new List<string>();

        public int AddStrings(params string[] strings)
        {
            _strings.AddRange(strings);
            // Returns the index the first added string gets in the strings block; with three
            // strings already held, adding two returns 3.
            return _strings.Count - strings.Length;
        }

        public void Folder(int id, string name, Action children)
        {
            // The folder id fills the property's three bytes low byte first, so only its low 24
            // bits are kept; 0x0100 gives 00 01 00.
            _properties.Add(new[] {(byte) id, (byte) (id >> 8), (byte) (id >> 16)});
            Node(0x80, Modificators(ValueTypes.Unsigned, Name(name)));
            children();
            _nodes.Add(0xFF);
        }

        /// <summary>Size in bytes, in bits for enums.</summary>
        public void Parameter(ValueTypes type, int size, string name, ushort register, params byte[][] modificators)
        {
            // The type goes in the low nibble with the size's low four bits above it, then the
            // size's next three bits go in the second byte. Size 2 gives type | 0x20 and 0; size
            // 20 (0x14) gives type | 0x40 and 1.
            _properties.Add(new[] {(byte) ((int) type | (size & 0x0F) << 4), (byte) ((size >> 4) & 7), (byte) 0});
            var all = new List<byte[]> {Name(name), Mod(ModificatorsValues.ModbusRegister, BitConverter.GetBytes(register))};
            all.AddRange(modificators);
            Node(0x00, Modificators(type, all.ToArray()));
            _nodes.Add(0xFF);
        }

        public static byte[] Mod(int header, params byte[] data) => new[] {(byte) header}.Concat(data).ToArray();

        private static byte[] Name(string name)
        {
            var bytes = Encoding.ASCII.GetBytes(name);
            return Mod(ModificatorsValues.NodeNameEn, new[] {(byte) bytes.Length}.Concat(bytes).ToArray());
        }

        /// <summary>Each modificator is followed by one filler byte, as the reader steps over one.</summary>
        private byte[] Modificators(ValueTypes type, params byte[][] modificators)
        {
            // For string parameters, a modificator whose header is 6, 7 or 8 gets its data length
            // inserted as a byte right after the header.
            return modificators.SelectMany(m => type == ValueTypes.String && m[0] >= 6 && m[0] <= 8
                ? new[] {m[0], (byte) (m.Length - 1)}.Concat(m.Skip(1)).Concat(new byte[1])
                : m.Concat(new byte[1])).ToArray();
        }

        private void Node(int folderFlag, byte[] descriptor)
        {
            _descriptors.Add(descriptor);
            // Both indexes point at the entries just added; the property index shares its byte
            // with the 0x80 folder flag, so it reads back only while it stays below 0x80.
            _nodes.AddRange(new[] {(byte) (folderFlag | (_properties.Count - 1)), (byte) 0, (byte) (_descriptors.Count - 1)});
        }

        /// <summary>The plain program: header with the container table, storage container, CRC at 8..11.</summary>
        public byte[] Program(params int[] containerIds)
        {
            var properties = Block(_properties.SelectMany(p => p.Concat(new byte[1])).ToArray());
            var nodes = Block(_nodes.ToArray());
            var descriptors = Block(_descriptors.SelectMany(d => new[] {(byte) d.Length}.Concat(d)).ToArray());
            var strings = Block(_strings.SelectMany(s => Encoding.GetEncoding(1251).GetBytes(s).Concat(new byte[1])).ToArray());
            // Offsets count from the start of the 68-byte header, not of the whole program: with
            // Flat's two properties (2 × 4 bytes plus the 2-byte length) nodes start at 78.
            var nodeOffset = 68 + properties.Length;
            var stringOffset = nodeOffset + nodes.Length + descriptors.Length;

            var header = new byte[68];
            header[3] = 1;
            BitConverter.GetBytes(nodeOffset).CopyTo(header, 56);
            BitConverter.GetBytes(stringOffset).CopyTo(header, 60);

            var program = new byte[40].Concat(containerIds.SelectMany(id => BitConverter.GetBytes(id).Concat(new byte[4])))
                .Concat(header).Concat(properties).Concat(nodes).Concat(descriptors).Concat(strings).ToArray();
            BitConverter.GetBytes(containerIds.Length).CopyTo(program, 36);
            // Written after the container count so that the CRC, taken over everything from byte
            // 12 on, covers the count too.
            BitConverter.GetBytes(CrcGenerator.Compute(0xEDB88320, 0xFFFFFFFF, program.Skip(12).ToArray())).CopyTo(program, 8);
            return program;
        }

        /// <summary>
        /// Two-byte length prefix, so a block holds at most 32767 bytes before its length no longer
        /// fits.
        /// </summary>
        private static byte[] Block(byte[] data) => BitConverter.GetBytes((short) data.Length).Concat(data).ToArray();
    }
}
