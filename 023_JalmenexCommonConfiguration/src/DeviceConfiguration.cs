/*
 * Describes a device configuration as an XML-serializable root and supplies static helpers that
 * build Jalmenex-protocol devices and parameters. The header properties are attributes of the root
 * element, which ConfigurationReader.ReadMetaData matches by pattern. Nodes and Services are
 * written as wrapped element lists. The parameter helpers change a Parameter in place, so
 * CreateJalmenexParameter creates it first and the index, enumeration, online and external-id
 * helpers then adjust it.
 */
namespace Jalmenex.CommonConfiguration
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Xml.Serialization;
    using NodeOptions;
    using Services;
    using System.Collections.Generic;
    using DataTypes;
    using Communications;
    using JalmenexDataType = Communications.JalmenexDataType;
    using TreeNodes;

    [Serializable]
    public class DeviceConfiguration
    {
        /// <summary>
        /// These header properties are XML attributes so that they appear in the root element's
        /// tag, where ReadMetaData searches for them.
        /// </summary>
        [XmlAttribute]
        public Guid UniqueId { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string Hash { get; set; }
        
        /// <summary>
        /// ConfigurationSchema.Serialize(DeviceConfiguration) stores a firmware info file name here
        /// and that firmware's version in Version.
        /// </summary>
        [XmlAttribute]
        public string Path { get; set; }
        public Protocol Protocol { get; set; }

        [XmlArray(ElementName = "Nodes")]
        public List<Node> Nodes { get; set; } = new List<Node>();

        [XmlArray(ElementName = "Services")]
        public List<BaseService> Services { get; set; } = new List<BaseService>();

        /// <summary>
        /// Returns a device with an empty node list and a Protocol named Jalmenex whose only
        /// supported channel is Com. AvailableChannels stays null because the parameterless
        /// Protocol constructor is used.
        /// </summary>
        public static DeviceConfiguration CreateJalmenexDevice(string name)
        {
            var deviceConfiguration = new DeviceConfiguration();
            deviceConfiguration.Name = name;

            deviceConfiguration.Protocol = new Protocol();
            deviceConfiguration.Protocol.Name = "Jalmenex";

            deviceConfiguration.Protocol.SupportedChannels = new List<Channels>()
            {
                Channels.Com
            };

            deviceConfiguration.Nodes = new List<Node>();

            return deviceConfiguration;
        }

        /// <summary>
        /// Maps the runtime type of jalmenexType to a config value type; the constructor arguments
        /// only provide instances so that GetType works. A type not in the table throws
        /// KeyNotFoundException, and a value that is not JalmenexBase fails the cast.
        /// </summary>
        public static Jalmenex.CommonConfiguration.TreeNodes.Parameter CreateJalmenexParameter(string name, string hashName, object jalmenexType, int id, int parentId = 0, object externalId = null)
        {
            // The keys are the exact runtime types of sample instances, so a subclass of any of
            // these types is not found. The table is rebuilt on every call.
            var typeConfigValueTypeRelation = new Dictionary<Type, string>
            {
                [new JalmenexDataType.ClkFrmDateTime(3, 0b0011_0001, false, false).GetType()] = ConfigValueType.DateTime.ToString(),
                [new JalmenexDataType.DecDot(false).GetType()] = ConfigValueType.FixPoint.ToString(),
                [new JalmenexDataType.Float(4, false).GetType()] = ConfigValueType.Float.ToString(),
                [new JalmenexDataType.I(2, false).GetType()] = ConfigValueType.Integer.ToString(),
                [new JalmenexDataType.DecDotSgnd(false).GetType()] = ConfigValueType.FixPoint.ToString(),
                [new JalmenexDataType.StoredDot(false).GetType()] = ConfigValueType.Float.ToString(),
                [new JalmenexDataType.Ascii(8).GetType()] = ConfigValueType.String.ToString(),
                [new JalmenexDataType.ClkFrmTime(3, 0b0011_0001, false).GetType()] = ConfigValueType.TimeSpan.ToString(),
                [new JalmenexDataType.U(2, false).GetType()] = ConfigValueType.Uinteger.ToString(),
                [new JalmenexDataType.Bool(0b0010_0001, 0b0011_0010, 2, false).GetType()] = ConfigValueType.Enumeration.ToString(),
                [new JalmenexDataType.Enum(2).GetType()] = ConfigValueType.Enumeration.ToString()
            };

            var jalmenexCommunication = new JalmenexCommunication()
            {
                HashName = hashName,
                JalmenexDataType = (JalmenexDataType.JalmenexBase)jalmenexType
            };

            // Each call assigns a new Guid, so two parameters built from identical arguments still
            // have different identities.
            var parameter = new Jalmenex.CommonConfiguration.TreeNodes.Parameter(id, parentId, Guid.NewGuid(), typeConfigValueTypeRelation[jalmenexType.GetType()])
            {
                Name = name,
                Communication = jalmenexCommunication,
            };

            // A Bool is stored as Enum(2) communication with a two-entry enumeration that maps its
            // false and true codes to names. For example, FalseValue 0 and TrueValue 1 give {0:
            // "false", 1: "true"}. If the two codes are equal, the indexer keeps only the later
            // "true" entry.
            if (jalmenexType is JalmenexDataType.Bool jalmenexEnumeration)
            {
                ((JalmenexCommunication)parameter.Communication).JalmenexDataType = new JalmenexDataType.Enum(2);
                var enumDictionary = new Dictionary<int, string>
                {
                    [jalmenexEnumeration.FalseValue] = "false",
                    [jalmenexEnumeration.TrueValue] = "true"
                };

                AttachEnumeration(parameter, enumDictionary);
            }


            // A null externalId adds no option. Any other object is wrapped as it is.
            if (externalId != null)
            {
                parameter.Options.Add(new ExternalIdOption(externalId));
            }

            return parameter;
        }

        /// <summary>
        /// Throws ArgumentException unless the parameter uses JalmenexCommunication.
        /// </summary>
        public static void SetIndexParameter(Jalmenex.CommonConfiguration.TreeNodes.Parameter parameter, int index)
        {
            if (parameter.Communication is not JalmenexCommunication communication)
            {
                throw new ArgumentException();
            }

            // Setting an index also marks the communication as indexed. Nothing here clears that
            // flag.
            communication.Index = index;
            communication.IsIndexed = true;
        }

        /// <summary>
        /// Unlike SetIndexParameter, it leaves IsIndexed untouched. It throws ArgumentException
        /// when the communication is not Jalmenex.
        /// </summary>
        public static void SetIndexChannel(Jalmenex.CommonConfiguration.TreeNodes.Parameter parameter, int index)
        {
            if (parameter.Communication is not JalmenexCommunication communication)
            {
                throw new ArgumentException();
            }

            communication.ChannelIndex = index;
        }

        /// <summary>
        /// Replaces the value type and the default with a new Enumeration whose values follow the
        /// dictionary's enumeration order, with keys as Ids and values as Names. An empty
        /// dictionary gives an enumeration with no values.
        /// </summary>
        public static void AttachEnumeration(Jalmenex.CommonConfiguration.TreeNodes.Parameter param, Dictionary<int, string> dict)
        {
            param.ValueType = ConfigValueType.Enumeration.ToString();
            var enumeration = new Enumeration();
            enumeration.Values = new BindingList<EnumValue>();
            foreach (var pair in dict)
            {
                enumeration.Values.Add(new EnumValue
                {
                    Id = pair.Key,
                    Name = pair.Value
                });
            }

            param.DefaultValue = enumeration;
        }

        /// <summary>
        /// Each call adds another OnlineCheckOption and overwrites DefaultValue.
        /// </summary>
        public static void SetParameterAsOnline(Jalmenex.CommonConfiguration.TreeNodes.Parameter parameter, object defaultValue)
        {
            parameter.Options.Add(new OnlineCheckOption());
            parameter.DefaultValue = defaultValue;
        }

        public static void SetExternalIdOption(Jalmenex.CommonConfiguration.TreeNodes.Parameter parameter, object idOption)
        {
            parameter.Options.Add(new ExternalIdOption(idOption));
        }

        /// <summary>
        /// Uses the same extra known types as the other serializers. FileMode.Create overwrites any
        /// existing file.
        /// </summary>
        public static void Serialize(DeviceConfiguration deviceConfiguration, string path)
        {
            using var stream = new FileStream(path, FileMode.Create);
            var xmlSerializer = new XmlSerializer(typeof(DeviceConfiguration),
                new[] { typeof(DataTypes.Enumeration), typeof(FixPoint) });
            xmlSerializer.Serialize(stream, deviceConfiguration);
        }
    }
}
