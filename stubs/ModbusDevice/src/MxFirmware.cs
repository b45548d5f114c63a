// Firmware transfer of the Mx device stand-in, as CommonMxCommunication's FirmwareUpdateService
// writes it: holding registers 0xD000-0xD001 the offset of a part (low word first), 0xD002 its
// length in bytes, 0xD003 on the part (two bytes a register, low byte first); writing the image's
// length to 0xD080-0xD081 ends the transfer. The device then takes the firmware: the stand-in's
// rule is that an image begins with its version text, ended by a zero byte, which the device
// reports at its version register from then on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ModbusDevice
{
    public sealed partial class ModbusDeviceStandIn
    {
        private const ushort FirmwareWindowRegister = 0xD000;
        private const ushort FirmwareCommitRegister = 0xD080;
        private readonly List<byte> _firmware = new List<byte>();

        /// <summary>The last firmware image the device took, null before any.</summary>
        public byte[] Firmware { get; private set; }

        partial void AnswerFirmware(byte[] request, ref byte[] answer)
        {
            var start = Word(request, 2);
            if (answer != null || request[1] != 16 || (start != FirmwareWindowRegister && start != FirmwareCommitRegister))
                return;
            var values = Enumerable.Range(0, Word(request, 4)).Select(i => Word(request, 7 + i * 2)).ToArray();
            lock (_firmware)
            {
                if (start == FirmwareWindowRegister)
                {
                    var offset = values[0] | values[1] << 16;
                    var part = values.Skip(3).SelectMany(v => new[] {(byte) v, (byte) (v >> 8)}).Take(values[2]).ToArray();
                    if (offset == 0)
                        _firmware.Clear();
                    if (offset != _firmware.Count)
                    {
                        answer = Error(request, 3);
                        return;
                    }
                    _firmware.AddRange(part);
                }
                else
                {
                    if ((values[0] | values[1] << 16) != _firmware.Count)
                    {
                        answer = Error(request, 3);
                        return;
                    }
                    Firmware = _firmware.ToArray();
                    var end = Array.IndexOf(Firmware, (byte) 0);
                    SetMxString(VersionRegister, Encoding.ASCII.GetString(Firmware, 0, end < 0 ? Math.Min(Firmware.Length, 32) : end));
                }
            }
            answer = Frame(request, request.Skip(2).Take(4));
        }
    }
}
