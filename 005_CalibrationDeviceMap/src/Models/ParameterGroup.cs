/*
 * Named group inside a Device holding a list of sensors and a list of parameters, with an optional
 * type, title and Ui flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Calibration.DeviceMap.Models
{
    [DataContract]
    [Serializable]
    public class ParameterGroup
    {
        [XmlAttribute]
        [DataMember(Name = "n")]
        public string Name { get; set; }

        /// <summary>
        /// Type, Title and Ui have EmitDefaultValue off, so null strings and a false Ui are omitted
        /// from the JSON.
        /// </summary>
        [XmlAttribute]
        [DataMember(Name = "tp", EmitDefaultValue = false)]
        public string Type { get; set; }

        [XmlAttribute]
        [DataMember(Name = "t", EmitDefaultValue = false)]
        public string Title { get; set; }

        [XmlAttribute]
        [DataMember(Name ="ui", EmitDefaultValue = false)]
        public bool Ui { get; set;}

        [XmlArray]
        [DataMember(Name = "sens")]
        public List<Sensor> Sensors { get; set; }

        [XmlArray]
        [DataMember(Name = "prms")]
        public List<Parameter> Parameters { get; set; }
    }
}
