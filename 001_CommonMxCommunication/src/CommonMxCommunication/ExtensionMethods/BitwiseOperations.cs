/*
 * Extracts bit fields from integers with masks and returns them in place, without shifting them
 * down.
 */
#region

using System;

#endregion

namespace CommonMxCommunication.ExtensionMethods
{
	public static class BitwiseOperations
	{
		public static Byte GetLowestNbits(this byte value, int numberOfBits)
		{
			if (numberOfBits > 8)
			{
				throw new ArgumentOutOfRangeException();
			}

			// Keeps the low numberOfBits bits: 0xB7 with 4 bits gives 0x07.
			return (byte) (value & ((1 << numberOfBits) - 1));
		}

		public static int ValueFromRange(this byte value, byte lowest, byte highest)
		{
			if (lowest > 8 || highest  > 8 || lowest >= highest)
			{
				throw new ArgumentOutOfRangeException();
			}
			int mask = 0;
			// Sets bits lowest to highest - 1. For a value of 0xFF and the range 2 to 5, the
			// result is 0x1C (28), not 7.
			for (byte i = lowest; i < highest; i++)
			{
				mask |= (1 << i);
			}

			return mask&value;
		}

		public static int ValueFromRange(this int value, byte lowest, byte highest)
		{
			if (lowest > 32 || highest > 32 || lowest >= highest)
			{
				throw new ArgumentOutOfRangeException();
			}
			int mask = 0;
			// The range can reach 32, so bit 31 can be set and the result can be negative.
			for (byte i = lowest; i < highest; i++)
			{
				mask |= (1 << i);
			}
			
			return (mask & value);
		}

		public static int ValueFromRange(this short value, byte lowest, byte highest)
		{
			if (lowest > 16 || highest > 16 || lowest >= highest)
			{
				throw new ArgumentOutOfRangeException();
			}
			int mask = 0;
			for (byte i = lowest; i < highest; i++)
			{
				mask |= (1 << i);
			}

			return (mask & value);
		}
	}
}
