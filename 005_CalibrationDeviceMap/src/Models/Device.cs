/*
 * One device in the map, with its direction, channel and check-point counts, number, strategy
 * names and the parameter groups beneath it. The groups in turn hold sensors and parameters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Calibration.DeviceMap.Models
{
    [DataContract]
    [Serializable]
    public class Device
    {
        [XmlAttribute]
        [DataMember(Name = "d")]
        public string Direction { get; set; }

        [XmlAttribute]
        [DataMember(Name = "ch")]
        public int Channels { get; set; }

        [XmlAttribute]
        [DataMember(Name = "cp")]
        public int CheckPoints { get; set; }

        [XmlAttribute]
        [DataMember(Name = "num")]
        public int Number { get; set; }

        /// <summary>
        /// In XML this list becomes a Strategies element wrapping one Strategy element per name.
        /// </summary>
        [XmlArray,XmlArrayItem(ElementName="Strategy")]
        [DataMember(Name = "s")]
        public List<string> Strategies { get; set; }

        [XmlArray]
        [DataMember(Name = "gr")]
        public List<ParameterGroup> ParameterGroups { get; set; }
    }
}
