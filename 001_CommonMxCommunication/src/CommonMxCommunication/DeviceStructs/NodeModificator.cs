/*
 * Describes one modificator of a node: its header code, its declared size and its raw value bytes.
 * The default instance, which FirstOrDefault returns when a modificator is missing, has a null
 * Value, and callers use that as the "absent" test. The static helpers classify header bytes by
 * how their size is found.
 */
#region

using Configurer.CommonObjects.ConfigurationClasses;
using System;

#endregion

namespace CommonMxCommunication.DeviceStructs
{
	public struct NodeModificator
	{
		public int Size { get; set; }

		public int Header { get; private set; }

		public byte[] Value { get; set; }

        public NodeModificator(int size, int header, byte[] value) : this()
		{
			Size = size;
			Header = header;
			Value = value;
		}

		/// <summary>
		/// Maps a header to the element type used for its value. Name headers and the hash name
		/// give GROUP, and DefaultValue, MinValue and MaxValue keep the passed type. The other
		/// listed headers give Bool, while UniqueId and any unlisted header throw.
		/// </summary>
		public ElementType GetElementType(ElementType type)
		{
			switch (Header)
			{
                case ModificatorsValues.NodeNameDeafult:
                case ModificatorsValues.NodeNameEn:
                case ModificatorsValues.NodeNameRu:
                case ModificatorsValues.NodeNameEmbedView:
                    return ElementType.GROUP;
                case ModificatorsValues.DefaultValue:
                    return type;
                case ModificatorsValues.MaxValue:
                    return type;
                case ModificatorsValues.MinValue:
					return type;
				case ModificatorsValues.AccessRights:
					return ElementType.Bool;
				case ModificatorsValues.JalmenexHashName:
					return ElementType.GROUP;
				case ModificatorsValues.ParameterIndex:
					return ElementType.Bool;
				case ModificatorsValues.ModbusRegister:
					return ElementType.Bool;
				case ModificatorsValues.Password:
					return ElementType.Bool;
				case ModificatorsValues.FixPointPosition:
					return ElementType.Bool;
				case ModificatorsValues.DesiredView:
					return ElementType.Bool;
				case ModificatorsValues.StringValueNumber:
					return ElementType.Bool;
				case ModificatorsValues.CodesysChannel:
					return ElementType.Bool;
				case ModificatorsValues.ConfigAccessRights:
					return ElementType.Bool;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public static bool IsDynamicSize(byte header)
		{
			// A set high bit means the size is stored with the modificator, as for the name
			// headers: 0x81 gives true and 0x0A gives false.
			return (header & 0x80) == 0x80;
		}

		public static bool IsPropertyBasedSize(byte header)
		{
			// Matches the DefaultValue, MinValue and MaxValue codes (6, 7, 8).
			return header == 6 || header == 7 || header == 8;
		}
	}
}
