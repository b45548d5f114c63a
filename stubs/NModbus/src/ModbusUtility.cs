// Stand-in for NModbus4 (not served by a registry): Modbus RTU CRC-16 and ASCII LRC.
namespace Modbus.Utility
{
    public static class ModbusUtility
    {
        /// <summary>CRC-16/MODBUS, low byte first as it goes on the wire.</summary>
        public static byte[] CalculateCrc(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (ushort) ((crc >> 1) ^ 0xA001) : (ushort) (crc >> 1);
            }

            return new[] {(byte) crc, (byte) (crc >> 8)};
        }

        public static byte CalculateLrc(byte[] data)
        {
            byte lrc = 0;
            foreach (var b in data)
                lrc += b;
            return (byte) -lrc;
        }
    }
}
