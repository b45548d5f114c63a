/*
 * Adds Modbus addressing to a Register: a 16-bit base address, a step, a length, byte and word
 * order, and the read and write functions to use. Each property serializes as a short JSON member
 * name and as an XML attribute. Defaults are length 1, little-endian words, read holding registers
 * and write multiple registers. XmlSerializer keeps these initializer values when an attribute is
 * missing.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Calibration.DeviceMap.DataTypes;

namespace Calibration.DeviceMap.Models.Communication
{
    [DataContract(Name = "mbReg", Namespace = "devMap")]
    public class ModbusRegister : Register
    {
        [DataMember(Name = "adr")]        
        [XmlAttribute]
        public ushort BaseAddress { get; set; }

        [DataMember(Name = "stp")]
        [XmlAttribute]
        public int StepAddress { get; set; }

        [DataMember(Name = "leb", EmitDefaultValue = false)]
        [XmlAttribute]
        public bool IsLittleEndian { get; set; }

        [DataMember(Name = "ln")]
        [XmlAttribute]
        public uint Length { get; set; } = 1;

        [DataMember(Name = "lew", EmitDefaultValue = false)]
        [XmlAttribute]
        public bool IsLittleEndianWords { get; set; } = true;

        [DataMember(Name = "rcmd")]
        [XmlAttribute]
        public ModbusReadCommand ModbusReadCommand { get; set; } = ModbusReadCommand.ReadHoldingRegisters;

        [DataMember(Name = "wcmd")]
        [XmlAttribute]
        public ModbusWriteCommand ModbusWriteCommand { get; set; } = ModbusWriteCommand.WriteMultipleRegisters;
    }
}
