/*
 * Decodes the packed bit fields of a node's property bytes by overlaying fields on the same memory
 * with an explicit layout. Byte 0 holds the value type in its low nibble and the low part of the
 * size in its high nibble. Byte 1 holds the rest of the size, the packed flag and the write flag.
 * Byte 2 extends the full value.
 */
#region

using System.Runtime.InteropServices;
using CommonMxCommunication.ExtensionMethods;

#endregion

namespace CommonMxCommunication.DeviceStructs
{
	[StructLayout(LayoutKind.Explicit)]
	public struct NodeProperty
	{
		[FieldOffset(0)]
		private readonly byte _typeAndSize;

		[FieldOffset(1)]
		private readonly byte _sizePackedAndEmpty;

		[FieldOffset(0)]
		private readonly short _typeSizePackedAndEmpty;

		[FieldOffset(0)]
		private readonly byte _complexType;

		[FieldOffset(1)]
		private readonly byte _complexTypeAndProperties;

		[FieldOffset(2)]
		private readonly byte _valueAddresAndAlwaysOne;

		public ValueTypes ValueType => (ValueTypes) (_typeAndSize & 15);

		public bool IsPacked
		{
			get
			{
				// Packed is true when bit 3 of byte 1 is set; higher bits
				// do not affect it.
				var ret = (byte) ((_sizePackedAndEmpty >> 3) & 1);
				return ret == 1;
			}
		}

		public bool IsWriteOnly
		{
			get
			{
				// Bit 4 of byte 1 clear means write-only.
				var ret = !((_complexTypeAndProperties & 0x10) == 0x10);

				return ret;
			}
		}


		public int ComplexType
		{
			get
			{
				// Keeps the low 11 bits of the first two bytes in place.
				int result = _typeSizePackedAndEmpty.ValueFromRange(0, 11);
				return result;
			}
		}

		public int FullValue
		{
			get
			{
				int address = _typeSizePackedAndEmpty;
				int addressShift = _valueAddresAndAlwaysOne << 16;
				// Byte 2 becomes bits 16 to 23 above the first two bytes.
				int result = address + addressShift;
				return result;
			}
		}


		public long ValueSize
		{
			get
			{
				// The size has 7 bits. For byte 0 = 0x35 and byte 1 = 0x02: type 5, size 3 + (2 <<
				// 4) = 35.
				int lastPart = _typeAndSize >> 4;

				int firstPart = (_sizePackedAndEmpty & 7) << 4;
				var size = lastPart + firstPart;

				return size;
			}
		}
	}
}
