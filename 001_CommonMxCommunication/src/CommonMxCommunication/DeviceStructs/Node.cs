/*
 * Represents one entry of the device's configuration tree. It keeps the raw descriptor and
 * property bytes next to the decoded NodeProperty, its modificators and its parent. Children
 * starts empty and is filled by whoever builds the tree. The static GetProperty maps raw property
 * bytes to an entry of a property table, ignoring the two flag bits. Name and ToString pick a
 * readable label from the name modificators.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Adjustment.CommonMxCommunication.Helpers;

#endregion

namespace CommonMxCommunication.DeviceStructs
{
	public class Node
	{
		private readonly byte[] _nodeDescriptorRaw;
		private readonly byte[] _nodePropertyRaw;
		private readonly byte[] _valuePointer;

		public Node(NodeProperty property, byte[] nodePropertyRow, byte[] descriptorRaw, byte[] value, Node parent, IEnumerable<NodeModificator> modificators, int currentNodeNumber, int index)
		{
			_nodeDescriptorRaw = descriptorRaw;
			_nodePropertyRaw = nodePropertyRow;
			Property = property;
			_valuePointer = value;
			Parent = parent;
			CurrentNodeNumber = currentNodeNumber;
			Index = index;
			Modificators = modificators;
			Children = new List<Node>();
		}

		public Node Parent { get; private set; }
		public List<Node> Children { get; private set; }
		public NodeProperty Property { get; set; }

		/// <summary>
		/// The top bit of the last raw property byte marks a folder node.
		/// </summary>
		public bool IsFolder => (_nodePropertyRaw.Last() & 0x80) == 0x80;

		public int CurrentNodeNumber { get; private set; }

		private int NodeDescriptorNumber
		{
			get
			{
				// Descriptors are one or two bytes long; any other length throws.
				switch (_nodeDescriptorRaw.Length)
				{
					case 1:
						return _nodeDescriptorRaw[0];
					case 2:
						return BitConverter.ToInt16(_nodeDescriptorRaw, 0);
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		public IEnumerable<NodeModificator> Modificators { get; private set; }

		public object Value { get; set; }

		/// <summary>
		/// Indexes the shared property table with the number read from the raw bytes; a number past
		/// the table's end throws from the list indexer.
		/// </summary>
		public static NodeProperty GetProperty(List<NodeProperty> properties, byte[] nodePropertiesRaw)
		{
			return properties[GetNodePropertiesNumber(nodePropertiesRaw)];
		}

		private static int GetNodePropertiesNumber(byte[] nodePropertiesRaw)
		{
			// Works on a copy so that clearing the flag bits does not change the caller's array.
			byte[] propertyRaw = new byte[nodePropertiesRaw.Length];
			Array.Copy(nodePropertiesRaw, propertyRaw, nodePropertiesRaw.Length);
			// Clears the top two bits of the last byte. On a little-endian machine, bytes 0x05,
			// 0x81 become 0x05, 0x01, which gives property number 261.
			propertyRaw[propertyRaw.Length - 1] = (byte) (propertyRaw[propertyRaw.Length - 1] & 0x3f);

			switch (propertyRaw.Length)
			{
				case 1:
					return propertyRaw[0];
				case 2:
					// BitConverter reads the two bytes in the machine's byte order.
					return BitConverter.ToInt16(propertyRaw, 0);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		internal string Name
		{
			get
			{
				// Takes the first modificator whose header is one of the supported language name
				// codes.
				var hasSupportedLanguage = Modificators.FirstOrDefault(mod => SupportedLanguages.LanguageToModificator.Values.Any(m => m.Modificator == mod.Header));
                var enc = SupportedLanguages.LanguageToModificator.FirstOrDefault(m => m.Value.Modificator == hasSupportedLanguage.Header).Value;
				// With no such modificator, FirstOrDefault returns the default struct with a null
				// Value, so the node is named by its number.
				if (hasSupportedLanguage.Value == null)
				{
				    return CurrentNodeNumber.ToString();
				}

				// The name bytes are decoded with the code page registered for that language.
				return Encoding.GetEncoding(enc.TableCode).GetString(hasSupportedLanguage.Value);
			}
		}

		internal int Index { get; }

		public override string ToString()
		{
			// Only the NodeNameEn modificator is used here, decoded as ASCII; without it the
			// result is the type name from object.ToString.
			var hasDefaultName = Modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.NodeNameEn);
			if (hasDefaultName.Value != null)
				return Encoding.ASCII.GetString(hasDefaultName.Value);

		    return base.ToString();
		}
	}
}
