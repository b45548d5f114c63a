namespace CommonMxCommunication.Helpers
{
    /// <summary>
    /// Reflected CRC-32 (poly 0xEDB88320 with seed 0xFFFFFFFF gives the usual CRC-32).
    /// </summary>
    public static class CrcGenerator
    {
        public static uint Compute(uint poly, uint seed, byte[] data)
        {
            var crc = seed;
            foreach (var b in data)
            {
                crc ^= b;
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ poly : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
