/*
 * Abstract base for register entries, giving each one's role, value type and an optional display
 * form. XmlInclude tells XmlSerializer that ModbusRegister may appear wherever Register is
 * declared.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Calibration.DeviceMap.DataTypes;
using Calibration.DeviceMap.Models.Communication;

namespace Calibration.DeviceMap.Models
{
    [DataContract]
    [XmlInclude(typeof(ModbusRegister))]
    [Serializable]
    public abstract class Register
    {
        [DataMember(Name = "treg")]
        [XmlAttribute]
        public TypeRegister RegisterType { get; set; }

        [DataMember(Name = "tval")]
        [XmlAttribute]
        public string ValueType { get; set; }

        [XmlAttribute]
        [DataMember(Name = "dv", EmitDefaultValue = false)]
        public string DesiredView { get; set; }
    }
}
