/*
 * Defines a device map (devices and registers), its header metadata, and two providers that load
 * it. The JSON provider uses a three-line text file: line one is an identity string, line two is
 * the metadata JSON and line three is the map JSON. The XML provider deserializes the whole
 * document with XmlSerializer and pulls metadata out of the second line's raw text with regular
 * expressions. The XML provider only reads from a file path and throws NotSupportedException for
 * saving and for line-based input. Both formats restore registers declared as the abstract
 * Register as ModbusRegister: JSON through KnownType, XML through Register's XmlInclude.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using CalibrationUtilityTool.CommonObject.DeviceMap;
using Jalmenex.Common.Tools.Serialization;
using Calibration.DeviceMap.Models;
using Calibration.DeviceMap.Models.Communication;

namespace Calibration.DeviceMap
{
    /// <summary>
    /// Header for a map file, stored apart from the map body on the second line of the JSON format.
    /// Ver has EmitDefaultValue off, so a version of 0 is left out of the JSON.
    /// </summary>
    [DataContract]
    public class ConfigurationMapMetadata : IConfigurationMapMetadata
    {
        [DataMember(Name = "prt")]
        public string ProtocolType { get; set; }
        [DataMember(Name = "dev")]
        public string Dev { get; set; }
        [DataMember(Name = "Ver", EmitDefaultValue = false)]
        public int Ver { get; set; }
        [DataMember(Name = "dsc")]
        public string Description { get; set; }
    }

    /// <summary>
    /// Root of the map, written as the DeviceMap element in XML and as the third line in the JSON
    /// format.
    /// </summary>
    [DataContract]
    [Serializable]
    [XmlRoot(ElementName = "DeviceMap")]
    public class ConfigurationMap : IConfigurationMap
    {
        /// <summary>
        /// Written as the XML attribute "Protocol" on the root element but excluded from the JSON
        /// body, where protocol and device travel in the metadata line instead.
        /// </summary>
        [IgnoreDataMember]
        [XmlAttribute("Protocol")]
        public string ProtocolType { get; set; }

        [IgnoreDataMember]
        [XmlAttribute]
        public string Dev { get; set; }
        
        [DataMember(Name = "devs")]
        [XmlArray]
        public List<Device> Devices { get; set; }
        
        [DataMember(Name = "regs")]
        [XmlArray]
        public List<Register> Registers { get; set; }

        /// <summary>
        /// Types handed to the JSON serializer so the Registers list, typed as the abstract
        /// Register, can hold ModbusRegister entries. A new Register subclass needs adding here for
        /// JSON and to Register's XmlInclude for XML.
        /// </summary>
        public static Type[] KnownType =>
            new[]
            {
                typeof(ConfigurationMap),
                typeof(Device),
                typeof(ModbusRegister),
                typeof(Device), typeof(ParameterGroup), typeof(Sensor), typeof(Parameter)
            };
    }

    public class ConfigurationMapProviderJSON : IConfigurationMapProvider
    {
        /// <summary>
        /// Written as the first line of every saved file, taken from a configured map id.
        /// </summary>
        public string Identity => Jalmenex.Configuration.Default.CalibConfig.MapId;

        public ConfigurationMap ReadConfiguration(string filePath)
        {
            var fi = new FileInfo(filePath);
            using (var fs = fi.OpenRead())
            using (var sr = new StreamReader(fs))
            {
                string jsonData = null;
                // Calls ReadLine three times and keeps only the last result, the map JSON. The
                // identity and metadata lines are read and discarded.
                for (int i = 0; i < 3; i++)
                {
                    jsonData = sr.ReadLine();
                }

                var result = Serialization.DeserializeJson(jsonData, typeof(ConfigurationMap), ConfigurationMap.KnownType);
                return (ConfigurationMap)result;
            }
        }

        public void SaveConfiguration(string filePath, ConfigurationMapMetadata metadata, ConfigurationMap data)
        {
            var id = Identity;
            var jsonMetadata = Serialization.SerializeJson(metadata);
            // KnownType is passed for the body only, since the metadata holds no polymorphic
            // members.
            var jsonData = Serialization.SerializeJson(data, ConfigurationMap.KnownType);
            var fi = new FileInfo(filePath);
            // Creates the parent folder if it is missing. The order of the three lines written
            // next must match the indexes the read methods use.
            fi.Directory.Create();
            File.WriteAllLines(fi.FullName, new[] {id, jsonMetadata, jsonData});
        }

        public ConfigurationMapMetadata ReadMetaData(string filePath)
        {
            var fi = new FileInfo(filePath);
            using (var fs = fi.OpenRead())
            using (var sr = new StreamReader(fs))
            {
                string jsonData = null;
                // Same skipping as ReadConfiguration, stopping at line two, the metadata JSON.
                for (int i = 0; i < 2; i++)
                {
                    jsonData = sr.ReadLine();
                }

                var result = Serialization.DeserializeJson(jsonData, typeof(ConfigurationMapMetadata));
                return (ConfigurationMapMetadata)result;
            }
        }

        public ConfigurationMap ReadConfiguration(IEnumerable<string> data)
        {
            // Overload for text already split into lines. It takes the third element, and First
            // throws InvalidOperationException when fewer than three lines are supplied.
            var jsonData = data.Skip(2).First();
            var result = Serialization.DeserializeJson(jsonData, typeof(ConfigurationMap), ConfigurationMap.KnownType);
            return (ConfigurationMap)result;
        }

        public ConfigurationMapMetadata ReadMetaData(IEnumerable<string> data)
        {
            // The second element is the metadata. With fewer than two lines, First throws.
            var jsonData = data.Skip(1).First();
            var result = Serialization.DeserializeJson(jsonData, typeof(ConfigurationMapMetadata));
            return (ConfigurationMapMetadata)result;
        }
    }

    public class ConfigurationMapProviderXML : IConfigurationMapProvider
    {
        public ConfigurationMap ReadConfiguration(string filePath)
        {
            using (var fs = new FileStream(filePath, FileMode.Open))
            using (var reader = XmlReader.Create(fs, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                var serializer = new XmlSerializer(typeof(ConfigurationMap));
                var rezult = serializer.Deserialize(reader);
                return (ConfigurationMap)rezult;
            }
        }

        public void SaveConfiguration(string filePath, ConfigurationMapMetadata metadata, ConfigurationMap data)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds metadata by scanning text rather than parsing XML. Only the second line is
        /// examined, so the root element's attributes must sit on that line, and a file with fewer
        /// than two lines hands null to Regex.Match, which throws. Ver is never set and stays 0.
        /// </summary>
        public ConfigurationMapMetadata ReadMetaData(string filePath)
        {
            var fi = new FileInfo(filePath);
            var metadata = new ConfigurationMapMetadata();
            using (var fs = fi.OpenRead())
            using(var sr = new StreamReader(fs))
            {
                string item = null;
                for (int i = 0; i < 2; i++)
                {
                    item = sr.ReadLine();
                }
                // The lazy (.*?) group stops at the first closing quote, so Dev="ABC"
                // Protocol="Modbus" yields ABC. An absent attribute leaves the property null.
                var matchDev = System.Text.RegularExpressions.Regex.Match(item, "Dev=\"(.*?)\"");
                if (matchDev.Success)
                {
                    metadata.Dev = matchDev.Groups[1].Value;
                }
                var matchProt = System.Text.RegularExpressions.Regex.Match(item, "Protocol=\"(.*?)\"");
                if (matchProt.Success)
                {
                    metadata.ProtocolType = matchProt.Groups[1].Value;
                }
                var matchDesc =System.Text.RegularExpressions.Regex.Match(item, "Description=\"(.*?)\"");
                if (matchDesc.Success)
                {
                    metadata.Description = matchDesc.Groups[1].Value;
                }
            }
            return metadata;
        }

        public ConfigurationMap ReadConfiguration(IEnumerable<string> data)
        {
            throw new NotSupportedException();
        }

        public ConfigurationMapMetadata ReadMetaData(IEnumerable<string> data)
        {
            throw new NotSupportedException();
        }
    }
}
