// Series200 answers of the Jalmenex device stand-in. Identification is read from the parameter
// file ("d.sel", "dev", "ver"). Writing to the parameter of hash 53570 starts the device's loader;
// loader frames ('#', hex of [offset, 4 bytes big-endian][data] and CRC-16, then 'U') then fill the
// firmware image, and the next protocol frame restarts the device, whose "ver" becomes the word
// after "FIRMWARE " at the start of the image. Loader frames outside the loader fill the user
// program. The loader answers [status][its device version][its loader version] (2 bytes each):
// status 0 takes the frame, 1 refuses a frame without an offset or one that leaves a gap.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JalmenexDevice
{
    public sealed partial class JalmenexDeviceStandIn
    {
        public const char LoaderEndByte = 'U';
        public const ushort GoToLoaderHash = 53570;

        private readonly List<byte> _firmware = new List<byte>();
        private readonly List<byte> _userProgram = new List<byte>();
        private bool _inLoader;

        public ushort LoaderDeviceVersion { get; set; } = 0x0200;

        public ushort LoaderVersion { get; set; } = 0x0103;

        /// <summary>How many firmware images the loader took.</summary>
        public int FirmwareWrites { get; private set; }

        public byte[] Firmware
        {
            get
            {
                lock (_parameters)
                    return _firmware.ToArray();
            }
        }

        public byte[] UserProgram
        {
            get
            {
                lock (_parameters)
                    return _userProgram.ToArray();
            }
        }

        partial void AnswerOther(byte[] packet, ref byte[] answer)
        {
            lock (_parameters)
            {
                if (_inLoader)
                    Restart();
                var offset = (packet[0] & LongAddressFlag) != 0 ? 3 : 2;
                var hash = (packet[offset] << 8) | packet[offset + 1];
                if (hash != GoToLoaderHash || (packet[0] & (ReadFlag | IndexFlag)) != 0)
                    return;
                _inLoader = true;
                _firmware.Clear();
                var head = packet.Take(offset + 2).ToArray();
                answer = Frame(head, packet.Skip(offset + 3).Take(packet[offset + 2]).ToArray());
            }
        }

        partial void AnswerLoader(byte[] packet, ref byte[] answer)
        {
            lock (_parameters)
            {
                var image = _inLoader ? _firmware : _userProgram;
                var offset = packet == null || packet.Length < 4 ? -1 : (packet[0] << 24) | (packet[1] << 16) | (packet[2] << 8) | packet[3];
                if (offset == 0)
                    image.Clear();
                var taken = offset >= 0 && offset <= image.Count;
                if (taken)
                {
                    image.RemoveRange(offset, image.Count - offset);
                    image.AddRange(packet.Skip(4));
                }

                answer = new[]
                {
                    (byte) (taken ? 0 : 1), (byte) (LoaderDeviceVersion >> 8), (byte) LoaderDeviceVersion,
                    (byte) (LoaderVersion >> 8), (byte) LoaderVersion
                };
            }
        }

        private void Restart()
        {
            _inLoader = false;
            FirmwareWrites++;
            var text = Encoding.ASCII.GetString(_firmware.ToArray());
            if (text.StartsWith("FIRMWARE "))
                _parameters[(Hash("ver"), null)] = Encoding.ASCII.GetBytes(text.Substring(9).Split(' ', '\r', '\n')[0]);
        }
    }
}
