/*
 * A single calibration parameter: which coefficient it is, its number and a segment index.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Calibration.DeviceMap.DataTypes;

namespace Calibration.DeviceMap.Models
{
    [DataContract]
    [Serializable]
    public class Parameter
    {
        [XmlAttribute]
        [DataMember(Name = "tp")]
        public TypeParameter Type { get; set; }

        [XmlAttribute]
        [DataMember(Name = "num")]
        public int Number { get; set; }

        /// <summary>
        /// A segment of 0 is left out of the JSON because EmitDefaultValue is off.
        /// </summary>
        [XmlAttribute]
        [DataMember(Name = "sgm", EmitDefaultValue = false)]
        public int Segment { get; set; }
    }
}
