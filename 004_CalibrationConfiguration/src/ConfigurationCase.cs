using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Calibration.Configuration.Communications;
using Calibration.Configuration.NodeOptions;
using Calibration.Configuration.Services;
using Calibration.Configuration.TreeNodes;

namespace Calibration.Configuration
{
    /// <summary>
    /// A calibration case: for which device and protocol, its calibration service and the nodes
    /// (catalogs and device parameters) it works with.
    /// </summary>
    [DataContract]
    public class ConfigurationCase
    {
        [DataMember(Name = "dev")]
        public string Dev { get; set; }

        [DataMember(Name = "prt")]
        public string ProtocolType { get; set; }

        [DataMember(Name = "tip", EmitDefaultValue = false)]
        public string Tooltip { get; set; }

        [DataMember(Name = "ord")]
        public int Order { get; set; }

        [DataMember(Name = "srv")]
        public List<CalibrationService> Services { get; set; }

        [DataMember(Name = "nodes")]
        public List<Node> Nodes { get; set; }

        public static ConfigurationCase CreateCase()
        {
            return new ConfigurationCase
            {
                Services = new List<CalibrationService>(),
                Nodes = new List<Node>()
            };
        }

        /// <summary>
        /// Every concrete type that can stand behind a node, communication or option member.
        /// </summary>
        public static Type[] KnownType =>
            new[]
            {
                typeof(ConfigurationCase),
                typeof(CatalogDevice),
                typeof(CatalogParameter),
                typeof(Parameter),
                typeof(ModbusCommunication),
                typeof(JalmenexCommunication),
                typeof(NodeOption)
            };
    }

    /// <summary>
    /// JSON metadata kept on the second line of a case file.
    /// </summary>
    [DataContract]
    public class ConfigurationCaseMetadata
    {
        [DataMember(Name = "prt")]
        public string ProtocolType { get; set; }

        [DataMember(Name = "dev")]
        public string Dev { get; set; }

        [DataMember(Name = "n")]
        public string Name { get; set; }

        [DataMember(Name = "dsc", EmitDefaultValue = false)]
        public string Description { get; set; }
    }
}
