using System;
using System.Collections.Generic;

namespace TransportLevel
{
    /// <summary>
    /// Кадры загрузчика (прошивка, программа пользователя): '#', the frame and its CRC in hex, then
    /// 'U' (0x55). The loader answers '#', hex of status (0 accepted), its device version and its
    /// own version (2 bytes each, big-endian) and the CRC, then 'U'.
    /// </summary>
    public static class LoaderProtocol
    {
        public const byte EndByte = 0x55;

        public static IEnumerable<byte> Encode(List<byte> frame)
        {
            return WireFrame.Encode(frame, EndByte);
        }

        /// <summary>Checks the loader's answer; LoaderProtocolException when it refused the frame or the answer is damaged.</summary>
        public static void Decode(IList<byte> answer)
        {
            byte[] packet;
            try
            {
                packet = WireFrame.Decode(answer, EndByte);
            }
            catch (FormatException)
            {
                throw new LoaderProtocolException(0, 0);
            }

            if (packet.Length != 5)
                throw new LoaderProtocolException(0, 0);
            if (packet[0] != 0)
                throw new LoaderProtocolException((ushort) ((packet[1] << 8) | packet[2]), (ushort) ((packet[3] << 8) | packet[4]));
        }
    }
}
