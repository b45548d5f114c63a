/*
 * Parses a binary storage container into a forest of Node objects. ReadStorageContainerTree runs
 * the steps in order: it finds and marshals the header, reads the property table, then the
 * descriptor table, then the string table, and finally walks the node area. The header, its
 * position, the properties and the descriptors are kept in fields, so the private readers only
 * work after the earlier steps have set them. Strings go to the static ContainerStringCollection
 * and are not passed into the walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FenleLix.Localization.Properties;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Exceptions;
using CommonMxCommunication.ExtensionMethods;
using CommonMxCommunication.Helpers;
using CommonMxCommunication.Interfaces;

namespace CommonMxCommunication.Strategies
{
	public class StorageContainerReaderVersion1 : IStorageContainerReaderStrategy
	{
		/// <summary>
		/// Bytes marshalled into StorageContainerHeader, starting at _headerPosition.
		/// </summary>
		private const int HeaderLenght = 68;
		private int _headerPosition;
		private StorageContainerHeader _header;
		private List<NodeProperty> _properties;
		private List<NodeDescriptor> _descriptors;
		/// <summary>
		/// When 3, node path values come from the byte offset instead of the 0x0D modificator.
		/// </summary>
		private readonly int _version;

		private StorageContainerHeader ReadStorageContainerHeader(byte[] storageContainer)
		{
			_headerPosition = SkipToHeaderPosition(storageContainer);

			return ArraysHelpers.ByteArrayToStructure<StorageContainerHeader>(storageContainer.Skip(_headerPosition).Take(HeaderLenght).ToArray());
		}

		private List<NodeProperty> ReadProperties(byte[] storageContainer)
		{
			// The property table follows the header as a 2-byte size, then 4-byte NodeProperty
			// entries from index 2 while i < size; a size of 10 yields entries at 2 and 6.
			var propertiesData = storageContainer.Skip(_headerPosition + HeaderLenght).ToArray();
			var propertiesSize = BitConverter.ToInt16(propertiesData.Take(2).ToArray(), 0);
			propertiesData = propertiesData.Take(propertiesSize + 2).ToArray();
			var properties = new List<NodeProperty>();

			for (int i = 2; i < propertiesSize; i += 4)
			{
				properties.Add(ArraysHelpers.ByteArrayToStructure<NodeProperty>(propertiesData.Skip(i).Take(4).ToArray()));
			}
			return properties;
		}

		private List<NodeDescriptor> ReadDescriptors(byte[] storageContainer, int descriptorOffset, short descriptorAreaSize, int descriptorAreaSizeLenght)
		{
			var descriptorsData = storageContainer.Skip(descriptorOffset + descriptorAreaSizeLenght).Take(descriptorAreaSize).ToArray();
			var descriptors = new List<NodeDescriptor>();

			// Entries are length-prefixed: bytes 2,a,b,1,c give descriptors [a,b] and [c]. The
			// area's own 2-byte size was skipped above.
			for (int i = 0; i < descriptorsData.Length; )
			{
				var itemLength = descriptorsData[i];
				descriptors.Add(new NodeDescriptor(descriptorsData.Skip(i + 1).Take(itemLength).ToArray()));
				i += itemLength + 1;
			}

			return descriptors;
		}

		private static int SkipToHeaderPosition(byte[] storageContainer)
		{
			// Int32 values at offsets 16, 20 and 36 locate the header at 40 + count * 8 + offset1
			// + offset2, so count 2 with offsets 10 and 6 gives 72.
			var offset1 = BitConverter.ToInt32(storageContainer.Skip(16).Take(4).ToArray(), 0);
			var offset2 = BitConverter.ToInt32(storageContainer.Skip(20).Take(4).ToArray(), 0);
			var count = BitConverter.ToInt32(storageContainer.Skip(36).Take(4).ToArray(), 0);
			return 40 + (count * 8) + offset1 + offset2;
		}

		public StorageContainerReaderVersion1(int version)
		{
			_version = version;
		}

		public List<Node> ReadStorageContainerTree(byte[] storageContainer)
		{
			_header = ReadStorageContainerHeader(storageContainer);

			_properties = ReadProperties(storageContainer);

			// The node area sits NodeOffset past the header with a 2-byte size prefix, and the
			// descriptor area, with its own 2-byte size, starts right after it.
			var nodesSize = BitConverter.ToInt16(storageContainer.Skip((int)_header.NodeOffset + _headerPosition).Take(2).ToArray(), 0);

			var descriptorOffset = (int)_header.NodeOffset + 2 + nodesSize + _headerPosition;
			var descriptorAreaSize = BitConverter.ToInt16(storageContainer.Skip(descriptorOffset).Take(2).ToArray(), 0);

			_descriptors = ReadDescriptors(storageContainer, descriptorOffset, descriptorAreaSize, 2);

			ReadStrings(storageContainer);
			return ReadConfigurationTree(storageContainer, nodesSize, 2);
		}

		private void ReadStrings(byte[] storageContainer)
		{
			var stringsData = storageContainer.Skip((int)_headerPosition + (int)_header.StringOffset).ToArray();
			var stringsAreaSize = BitConverter.ToInt16(stringsData.Take(2).ToArray(), 0);
			stringsData = stringsData.Skip(2).Take(stringsAreaSize).ToArray();
			var resultString = new List<byte>();
			// The static collection is replaced on every read, so it holds the latest container's
			// strings.
			ContainerStringCollection.StringAreaSize = stringsAreaSize;
			ContainerStringCollection.Strings = new List<string>();

			// Each 0x00 ends a string decoded with code page 1251: bytes a,b,0,c,0 give "ab" and
			// "c"; bytes after the last zero are dropped.
			for (var i = 0; i < stringsAreaSize; i++)
			{
				if (stringsData[i] != 0x00)
				{
					resultString.Add(stringsData[i]);
					continue;
				}

				ContainerStringCollection.Strings.Add(Encoding.GetEncoding(1251).GetString(resultString.ToArray()));
				resultString.Clear();
			}
		}

		private List<Node> ReadConfigurationTree(byte[] storageContainer, short nodesAreaSize, int nodesAreaSizeLength)
		{
			try
			{
				var configurationTree = storageContainer.Skip((int)(_headerPosition + _header.NodeOffset + nodesAreaSizeLength)).Take(nodesAreaSize).ToArray();

				// A regular node is property bytes, then value, then descriptor index; a closing
				// marker is PropertySize bytes of 0xFF.
				var nodeLenght = _header.NodeValueSize + _header.DescriptorSize + _header.PropertySize;
				var zeroNodeLenght = _header.PropertySize;

				var nodeCounter = 0;
				var recursionDepth = 0;
				var pathId = 0;
				var rootNodes = new List<Node>();
				Node parent = null;

				// Depth-first walk: each regular node becomes a child of the current parent and
				// the new parent, and each marker closes the current node. For A, B, marker,
				// marker, B is A's child, and the second marker brings depth to 0 and adds A to
				// the roots.
				while (nodeCounter < nodesAreaSize)
				{
					if (!PeekIsZeroNode(zeroNodeLenght, nodeCounter, configurationTree))
					{
						var nodeValue = configurationTree.Skip(nodeCounter + _header.PropertySize).Take(_header.NodeValueSize).ToArray();
						var nodeDescriptorRaw = configurationTree.Skip(nodeCounter + _header.PropertySize + _header.NodeValueSize).Take(_header.DescriptorSize).ToArray();
						var propertyBytes = configurationTree.Skip(nodeCounter).Take(_header.PropertySize).ToArray();
						var property = Node.GetProperty(_properties, propertyBytes);
						var lastPropertyByte = propertyBytes.Last();
						var modificators = InitializeDescriptor(_descriptors, nodeDescriptorRaw, property);
						var modificatorsList = modificators as List<NodeModificator> ?? modificators.ToList();
						var modificator = modificatorsList.FirstOrDefault(mod => mod.Header == 0x0D);

						// Version 3 or a missing 0x0D value uses the node's byte offset in the
						// node area; otherwise the first four bytes of that value.
						var pathList =
							_version == 3 || modificator.Value == null ? nodeCounter : BitConverter.ToInt32(modificator.Value, 0);

						// pathId numbers nodes in reading order across all roots.
						var node = new Node(property, propertyBytes, nodeDescriptorRaw, nodeValue, parent, modificatorsList, pathId++, pathList);

						parent?.Children.Add(node);
						recursionDepth++;
						parent = node;
						nodeCounter += nodeLenght;
						continue;
					}

					recursionDepth--;
					nodeCounter += zeroNodeLenght;

					if (recursionDepth == 0)
					{
						rootNodes.Add(parent);
					}

					parent = parent.Parent;
				}

				return rootNodes;
			}
			catch (Exception e)
			{
				// Any failure, such as a marker with no open node or a bad descriptor index,
				// surfaces as TreeConstructingException.
				throw new TreeConstructingException(Resources.ConfigurationProtocol_TreeDeserializationError, e);
			}
		}

		private static bool PeekIsZeroNode(int zeroNodeLenght, int position, byte[] configurationTree)
		{
			// Only the first one or two bytes are checked, whatever PropertySize is.
			if (zeroNodeLenght == 1)
				return configurationTree[position] == 0xff;
			return configurationTree[position] == 0xff && configurationTree[position + 1] == 0xff;
		}

		private IEnumerable<NodeModificator> InitializeDescriptor(List<NodeDescriptor> descriptors,
			byte[] nodeDescriptorRaw, NodeProperty property)
		{
			int NodeDescriptorNumber()
			{
				// The index is one byte or an Int16; any other DescriptorSize throws, and the tree
				// reader wraps it.
				switch (nodeDescriptorRaw.Length)
				{
					case 1:
						return nodeDescriptorRaw[0];
					case 2:
						return BitConverter.ToInt16(nodeDescriptorRaw, 0);
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			// An all-0xFF index means the node has no descriptor.
			if (nodeDescriptorRaw.All(propertieByte => propertieByte == 0xff))
			{
				return new List<NodeModificator>();
			}

			var currentNodeDescriptor = descriptors[NodeDescriptorNumber()];
			return InitializeModificators(currentNodeDescriptor, property);
		}

		private IEnumerable<NodeModificator> InitializeModificators(NodeDescriptor descriptor, NodeProperty property)
		{
			var output = new List<NodeModificator>();

			// Descriptor data is a run of entries: an id byte, for some ids a size byte, then the
			// value.
			for (var i = 0; i < descriptor.Data.Length - 1; i++)
			{
				var size = 0;

				try
				{
					var modificatorId = descriptor.Data[i];
					if (NodeModificator.IsDynamicSize(modificatorId))
					{
						i++;
						size = descriptor.Data[i];
					}
					else if (NodeModificator.IsPropertyBasedSize(modificatorId) && property.ValueType == ValueTypes.Enum)
					{
						size = property.EnumLength();
					}
					else if (NodeModificator.IsPropertyBasedSize(modificatorId) && property.ValueType == ValueTypes.String)
					{
						// As in the dynamic case, the size comes from the byte after the id and i
						// is left on it.
						size = descriptor.Data[i++ + 1];
					}
					else if (NodeModificator.IsPropertyBasedSize(modificatorId))
					{
						size = (int)property.ValueSize;
					}
					else
					{
						// Other ids have a fixed length from ModificatorsValues.
						size = ModificatorsValues.GetModificatorLenght(modificatorId);
					}
					

					i++;
					// i now points at the value; Take returns fewer bytes if the data runs out.
					output.Add(new NodeModificator(size, modificatorId, descriptor.Data.Skip(i).Take(size).ToArray()));
				}
				catch (Exception)
				{
					// A failure ends parsing and keeps the modificators read so far.
					break;
				}
				finally
				{
					// Skips the value; the loop's i++ then steps one more byte before the next id.
					i += size;
				}
			}

			return output;
		}
	}
}
