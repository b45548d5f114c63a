/*
 * Derives an enum's value count and byte length from its property's bit size; both throw
 * ArgumentException for non-enum properties.
 */
#region

using System;
using CommonMxCommunication.DeviceStructs;

#endregion

namespace CommonMxCommunication.ExtensionMethods
{
	public static class NodePropertyExtensions
	{
		public static long EnumSize(this NodeProperty property)
		{
			if (property.ValueType != ValueTypes.Enum)
			{
				throw new ArgumentException($"{typeof (NodeProperty)} of {property.ValueType} in {nameof (EnumSize)}");
			}

			// 2^ValueSize values: 3 bits give 8, 9 bits give 512.
			return (long)Math.Pow(2, property.ValueSize);
		}

		public static int EnumLength(this NodeProperty property)
		{
			if (property.ValueType != ValueTypes.Enum)
			{
				throw new ArgumentException($"{typeof (NodeProperty)} of {property.ValueType} in {nameof (EnumLength)}");
			}

			// Rounds the bits up to whole bytes: 3 bits give 1 byte, 9 bits give 2.
			return (int)((property.ValueSize + 7) / 8L);
		}
	}
}
