// Stand-in for an Mx device, on top of the Modbus device stand-in: its identification strings and
// its encrypted program image sit in holding registers where an Mx master reads them, and its
// parameters are the other holding registers of the register file, which it reads and writes.
// The Mx file holds lines "<key> <text>": name, version, factory, protocol (the identification
// strings) and program (the path of the program image file, relative to the Mx file), and may
// hold archive (the path of an archive file, see MxArchive.cs).
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace ModbusDevice
{
    public sealed partial class ModbusDeviceStandIn
    {
        private const ushort NameRegister = 0xF000;
        private const ushort VersionRegister = 0xF010;
        private const ushort ProtocolRegister = 0xF020;
        private const ushort FactoryRegister = 0xF084;
        private const ushort ProgramLengthRegister = 0xF030;
        private const ushort ProgramRegister = 0xE000;
        private const int StringRegisters = 16;

        /// <summary>Loads an Mx device described by an Mx file into the holding registers.</summary>
        public void LoadMx(string mxFile)
        {
            var lines = File.ReadAllLines(mxFile).Where(l => l.Trim().Length > 0)
                .ToDictionary(l => l.Split(' ')[0], l => l.Substring(l.IndexOf(' ') + 1).Trim());
            SetMxString(NameRegister, lines["name"]);
            SetMxString(VersionRegister, lines["version"]);
            SetMxString(FactoryRegister, lines["factory"]);
            SetMxString(ProtocolRegister, lines["protocol"]);
            SetMxProgram(File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(mxFile)), lines["program"])));
            if (lines.ContainsKey("archive"))
                LoadMxArchive(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(mxFile)), lines["archive"]));
        }

        /// <summary>A text of up to 32 cp1251 characters, two a register, low byte first.</summary>
        public void SetMxString(ushort register, string text)
        {
            var bytes = Encoding.GetEncoding(1251).GetBytes(text);
            SetHoldingBytes(register, bytes.Concat(new byte[StringRegisters * 2 - bytes.Length]).ToArray());
        }

        /// <summary>The program image with its length in bytes (two registers, low word first).</summary>
        public void SetMxProgram(byte[] program)
        {
            SetHoldingBytes(ProgramLengthRegister, BitConverter.GetBytes(program.Length));
            SetHoldingBytes(ProgramRegister, program);
        }

        private void SetHoldingBytes(ushort register, byte[] bytes)
        {
            lock (_tables)
                for (var i = 0; i < bytes.Length; i += 2)
                    _tables["holding"][(ushort) (register + i / 2)] =
                        (ushort) (bytes[i] | (i + 1 < bytes.Length ? bytes[i + 1] << 8 : 0));
        }
    }
}
