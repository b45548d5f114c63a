// Stand-in for the archive of an Mx device, on top of the Mx device stand-in: the channels and
// records of an archive file sit in holding registers where an Mx master reads them. The archive
// file's first line names the channels, separated by ';'; each further line is a record
// "<yyyy-MM-ddTHH:mm:ss>;<value>;...", an empty value being a bad one. Layout: 0xD000 channel
// count, 0xD001 record count, 0xD010 names (16 registers each), 0xD400 records (time in seconds
// since 1970, then per channel a float and a quality register, 0 good, 1 bad; low word first).
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ModbusDevice
{
    public sealed partial class ModbusDeviceStandIn
    {
        public void LoadMxArchive(string archiveFile)
        {
            var lines = File.ReadAllLines(archiveFile).Where(l => l.Trim().Length > 0).ToArray();
            var channels = lines[0].Split(';');
            SetHoldingBytes(0xD000, BitConverter.GetBytes((ushort) channels.Length).Concat(BitConverter.GetBytes((ushort) (lines.Length - 1))).ToArray());
            for (var i = 0; i < channels.Length; i++)
                SetMxString((ushort) (0xD010 + i * StringRegisters), channels[i]);
            var recordRegisters = 2 + 3 * channels.Length;
            for (var r = 1; r < lines.Length; r++)
            {
                var fields = lines[r].Split(';');
                var seconds = (uint) (DateTime.ParseExact(fields[0], "s", CultureInfo.InvariantCulture) - new DateTime(1970, 1, 1)).TotalSeconds;
                var record = BitConverter.GetBytes(seconds).Concat(fields.Skip(1).SelectMany(f => f.Length == 0
                    ? BitConverter.GetBytes(0f).Concat(BitConverter.GetBytes((ushort) 1))
                    : BitConverter.GetBytes(float.Parse(f, CultureInfo.InvariantCulture)).Concat(BitConverter.GetBytes((ushort) 0))));
                SetHoldingBytes((ushort) (0xD400 + (r - 1) * recordRegisters), record.ToArray());
            }
        }
    }
}
