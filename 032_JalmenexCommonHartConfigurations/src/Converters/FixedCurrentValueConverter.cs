/*
 * Maps a four-byte current value to an index from 0 to 6, and maps an index back to a fixed
 * four-byte pattern. Convert reads the bytes with BitConverter.ToSingle, and ConvertBack returns
 * one hard-coded array per index. Both methods throw ArgumentOutOfRangeException outside their
 * cases.
 */
using System;

namespace Jalmenex.Common.HartConfigurations.Converters
{
    public class FixedCurrentValueConverter
    {
        public byte[] Convert(byte[] array)
        {
            const double tolerance = 0.001;
            // The checks run from the smallest threshold up, and the first one where the value is
            // below threshold plus tolerance wins. For example, 10.0 fails the 3.8, 4 and 8 checks
            // and passes the 12 check, giving index 3.
            if (BitConverter.ToSingle(array, 0) - 3.8 < tolerance)
            {
                return new byte[] { 0 };
            }
            if (BitConverter.ToSingle(array, 0) - 4f < tolerance)
            {
                return new byte[] { 1 };
            }
            if (BitConverter.ToSingle(array, 0) - 8f < tolerance)
            {
                return new byte[] { 2 };
            }
            if (BitConverter.ToSingle(array, 0) - 12f < tolerance)
            {
                return new byte[] { 3 };
            }
            if (BitConverter.ToSingle(array, 0) - 16f < tolerance)
            {
                return new byte[] { 4 };
            }
            if (BitConverter.ToSingle(array, 0) - 20f < tolerance)
            {
                return new byte[] { 5 };
            }
            if (BitConverter.ToSingle(array, 0) - 20.8 < tolerance)
            {
                return new byte[] { 6 };
            }

            throw new ArgumentOutOfRangeException("array", "Unsupported value");
        }

        public byte[] ConvertBack(byte[] array)
        {
            // Only the first byte is read, and indexes above 6 throw.
            switch (array[0])
            {
                case 0:
                    return new byte[] { 0x40, 0x73, 0x33, 0x33 };

                case 1:
                    return new byte[] { 0x40, 0x80, 0x00, 0x00 };

                case 2:
                    return new byte[] { 0x41, 0x00, 0x00, 0x00 };

                case 3:
                    return new byte[] { 0x41, 0x40, 0x00, 0x00 };

                case 4:
                    return new byte[] { 0x41, 0x80, 0x00, 0x00 };

                case 5:
                    return new byte[] { 0x41, 0xA0, 0x00, 0x00 };

                case 6:
                    return new byte[] { 0x41, 0xA6, 0x66, 0x66 };
            }
            throw new ArgumentOutOfRangeException("array", "Unsupported value");
        }
    }
}
