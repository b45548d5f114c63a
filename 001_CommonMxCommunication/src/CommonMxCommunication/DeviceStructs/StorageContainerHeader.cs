/*
 * Holds the fields of a storage container header. It also decodes from AddressSizeBitField how
 * many bytes each node value, property and descriptor takes in the container.
 */
#region

using System.Collections.Specialized;

#endregion

namespace CommonMxCommunication.DeviceStructs
{
	public struct StorageContainerHeader
	{
		public ushort Crc16;
		public byte ConfigurationAge;
		public byte ConfigurationVersion;
		public uint ConfigurationBodySize;
		public HeaderGeneralOptions GeneralOptions;
		public uint NodeOffset;
		public uint StringOffset;
		public byte AddressSizeBitField;

		public int NodeValueSize
		{
			get
			{
				var vector = new BitVector32(AddressSizeBitField);
				var node = BitVector32.CreateSection(0x3);
				// Bits 0 and 1 plus one give 1 to 4 bytes.
				return vector[node] + 1;
			}
		}

		public int PropertySize
		{
			get
			{
				var vector = new BitVector32(AddressSizeBitField);
				var node = BitVector32.CreateSection(0x3);
				// The one-bit section after the two-bit node section is bit 2, so property numbers
				// take 1 or 2 bytes.
				var property = BitVector32.CreateSection(0x1, node);
				return vector[property] + 1;
			}
		}

		public int DescriptorSize
		{
			get
			{
				var vector = new BitVector32(AddressSizeBitField);
				// CreateSection(0x4) spans three bits, so the descriptor section is bit 3. For
				// example, 0x0D gives node size 2, property size 2 and descriptor size 2.
				var node = BitVector32.CreateSection(0x4);
				var descriptor = BitVector32.CreateSection(0x1, node);
				return vector[descriptor] + 1;
			}
		}
	}
}
