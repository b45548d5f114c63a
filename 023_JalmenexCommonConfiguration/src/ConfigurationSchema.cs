/*
 * Holds the editable configuration tree, its services and its protocol, and turns them into XML
 * and back. The constructor builds one shared default-value table and gives each top-level node,
 * in both the available list and the working tree, settings bound to it. GetValidators picks
 * starting validators by value-type name. Serialize(DeviceConfiguration) and Deserialize form a
 * pair: firmware services are folded into the Path and Version attributes on the way out and
 * rebuilt on the way in for the AutoDetection protocol.
 */
namespace Jalmenex.CommonConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;
    using Services;
    using TreeNodes;
    using ValueValidators;
    using DataTypes;
    using ConfigurationSettings;
    using SchemeValidators;

    public class ConfigurationSchema
    {
        public readonly IList<Node> AvailableNodes;

        private readonly ISchemeValidator _validator;
        /// <summary>
        /// Built once in the constructor. Deserialize uses it to fill in missing parameter
        /// defaults.
        /// </summary>
        private ConfigDefaultValueManager _defaultManager;
        public string Name { get; set; }
        public Protocol Protocol { get; set; }
        public List<BaseService> Services { get; private set; }
        public List<Node> Nodes { get; private set; }
        public List<string> ValueTypes { get; }

        /// <summary>
        /// Builds a new list on each call, matching the exact, case-sensitive ValueType. A null
        /// parameter or an unknown name gives an empty list.
        /// </summary>
        public IEnumerable<ValueValidator> GetValidators(Parameter parameter)
        {
            if (parameter == null)
                return new List<ValueValidator>();

            switch (parameter.ValueType)
            {
                case "Integer":
                {
                    return new List<ValueValidator>
                    {
                        new RangeValidator<int>(int.MinValue, int.MaxValue)
                    };
                }
                case "FixPoint":
                {
                    // The bounds keep the default value's PointPosition and take int.MinValue and
                    // int.MaxValue as their first argument. DefaultValue must therefore already be
                    // a FixPoint, or the cast throws. For example, a position of 2 gives bounds
                    // FixPoint(int.MinValue, 2) and FixPoint(int.MaxValue, 2).
                    var fixPoint = (FixPoint)parameter.DefaultValue;
                    return new List<ValueValidator>
                    {
                        new RangeValidator<FixPoint>(new FixPoint(int.MinValue, fixPoint.PointPosition),
                            new FixPoint(int.MaxValue, fixPoint.PointPosition))
                    };
                }
                case "Uinteger":
                {
                    return new List<ValueValidator>
                    {
                        new RangeValidator<uint>(uint.MinValue, uint.MaxValue)
                    };
                }
                case "Float":
                {
                    return new List<ValueValidator>
                    {
                        new RangeValidator<float>(float.MinValue, float.MaxValue)
                    };
                }
                case "DateTime":
                case "Date":
                {
                    return new List<ValueValidator>
                    {
                        new RangeValidator<DateTime>(DateTime.MinValue, DateTime.MaxValue)
                    };
                }
                case "TimeSpan":
                {
                    return new List<ValueValidator>
                    {
                        new RangeValidator<TimeSpan>(TimeSpan.MinValue, TimeSpan.MaxValue)
                    };
                }
                case "String":
                {
                    return new List<ValueValidator>
                    {
                        new StringLengthValidator(50)
                    };
                }
                case "Enumeration":
                {
                    return new List<ValueValidator>
                    {
                        new LinkedValueValidator<EnumValue>()
                    };
                }
                default:
                    return new List<ValueValidator>();
            }
        }

        /// <summary>
        /// Delegates to the validator passed to the constructor, so the rules depend on that
        /// implementation.
        /// </summary>
        public bool ValidateTreeUpdate(Node source, Node target)
        {
            return _validator.ValidateTreeUpdate(source, target);
        }

        /// <summary>
        /// Writes only Name, Protocol, Nodes and Services, leaving UniqueId, Version, Hash and Path
        /// at their defaults. FileMode.Create replaces an existing file.
        /// </summary>
        public void Serialize(string path)
        {
            using var stream = new FileStream(path, FileMode.Create);
            var xmlSerializer = new XmlSerializer(typeof(DeviceConfiguration),
                new[] { typeof(Enumeration), typeof(FixPoint) });
            var config = new DeviceConfiguration
            {
                Nodes = Nodes,
                Services = Services,
                Name = Name,
                Protocol = Protocol
            };
            xmlSerializer.Serialize(stream, config);
        }

        /// <summary>
        /// Changes the config it is given: each FirmwareMxService is removed, and its file name and
        /// version are copied into Path and Version. If there are several, the last one wins.
        /// ToList takes a snapshot, so removing items from Services inside the loop does not break
        /// the enumeration.
        /// </summary>
        public byte[] Serialize(DeviceConfiguration config)
        {
            foreach (var service in config.Services.OfType<FirmwareMxService>().ToList())
            {
                config.Path = service.FirmwareInfoFileName;
                config.Version = service.Version;
                config.Services.Remove(service);
            }

            using var stream = new MemoryStream();
            var xmlSerializer = new XmlSerializer(typeof(DeviceConfiguration),
                new[] { typeof(Enumeration), typeof(FixPoint) });
            xmlSerializer.Serialize(stream, config);
            return stream.ToArray();
        }

        /// <summary>
        /// Parses with DTDs prohibited. Parameters in the top-level Nodes list that have no
        /// DefaultValue then get one from the type-name table.
        /// </summary>
        public DeviceConfiguration Deserialize(byte[] data)
        {
            using var stream = new MemoryStream(data);
            using var reader = XmlReader.Create(stream,
                new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
            var xmlSerializer = new XmlSerializer(typeof(DeviceConfiguration),
                new[] { typeof(Enumeration), typeof(FixPoint) });
            var config = (DeviceConfiguration)xmlSerializer.Deserialize(reader);
            foreach (var parameter in config.Nodes.OfType<Parameter>())
                if (parameter.DefaultValue == null)
                    parameter.DefaultValue = _defaultManager.TypeNameToValue(parameter.ValueType);

            // Only the AutoDetection protocol gets a FirmwareMxService rebuilt from Version and
            // Path. Protocol must be set, because its Name is read here.
            if (config.Protocol.Name == "AutoDetection")
                config.Services.Add(new FirmwareMxService
                {
                    Version = config.Version,
                    FirmwareInfoFileName = config.Path
                });

            return config;
        }

        /// <summary>
        /// The tree list is copied, so adding to or removing from it leaves the caller's list
        /// alone. The Node objects themselves are shared, though, and their ConfigurationSettings
        /// are replaced.
        /// </summary>
        public ConfigurationSchema(IList<Node> availableNodes, ISchemeValidator validator,
            List<string> valueTypes, IList<Node> tree = null)
        {
            AvailableNodes = availableNodes;
            // Keys are upper-cased to match TypeNameToValue's lookup. Each entry is a factory that
            // runs at lookup time, so DateTime.Today gives the day of the lookup and every
            // parameter gets its own Enumeration.
            var defaultvalues = new Dictionary<string, Func<object>>
            {
                ["Integer".ToUpper()] = () => 0,
                ["Uinteger".ToUpper()] = () => (uint)0,
                ["Float".ToUpper()] = () => 0f,
                ["DateTime".ToUpper()] = () => DateTime.Today,
                ["Date".ToUpper()] = () => DateTime.Today,
                ["TimeSpan".ToUpper()] = () => TimeSpan.Zero,
                ["String".ToUpper()] = () => "",
                ["FixPoint".ToUpper()] = () => new FixPoint(0, 0),
                ["Enumeration".ToUpper()] = () =>
                {
                    var enumeration = new Enumeration(new BindingList<EnumValue> { new EnumValue() });
                    return enumeration;
                }
            };
            _defaultManager = new ConfigDefaultValueManager(defaultvalues);
            foreach (var node in AvailableNodes)
                node.ConfigurationSettings = new NodeConfigurationSettings(_defaultManager);
            Nodes = tree == null ? new List<Node>() : new List<Node>(tree);
            foreach (var node in Nodes)
                node.ConfigurationSettings = new NodeConfigurationSettings(_defaultManager);

            Services = new List<BaseService>();
            _validator = validator;
            ValueTypes = valueTypes;
        }
    }
}
