using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Calibration.Configuration.Communications
{
    [Serializable]
    [DataContract]
    public class ModbusCommunication : Communication
    {
        /// <summary>
        /// The starting register address, from 0 to 65535.
        /// </summary>
        [XmlAttribute]
        [DataMember(Name = "register", IsRequired = true)]
        public ushort Register { get; set; }

        /// <summary>
        /// Признак Little Endian
        /// формат с которым был создан данный регистр
        /// </summary>
        /// 
        [XmlAttribute]
        [DataMember(Name = "isLittleEndian", EmitDefaultValue = false)]
        public bool IsLittleEndian { get; set; }

        /// <summary>
        /// Register count, defaulting to 1. IsRequired makes the data contract serializer reject
        /// input that lacks it.
        /// </summary>
        [XmlAttribute]
        [DataMember(Name = "length", IsRequired = true)]
        public uint Length { get; set; } = 1;

        /// <summary>
        /// Defaults to true. It is always written, and because it is required, a data contract
        /// reader rejects input that lacks it.
        /// </summary>
        [XmlAttribute]
        [DataMember(Name = "isLittleEndianWords", IsRequired = true)]
        public bool IsLittleEndianWords { get; set; } = true;

        /// <summary>
        /// Nullable, but it defaults to ReadHoldingRegisters when the input does not set it.
        /// </summary>
        [DataMember(Name = "readCommand", IsRequired = true)]
        public ModbusReadCommand? ModbusReadCommand { get; set; } = Communications.ModbusReadCommand.ReadHoldingRegisters;

        /// <summary>
        /// Defaults to WriteMultipleRegisters. Null leaves the write command unset.
        /// </summary>
        [DataMember(Name = "writeCommand")]
        public ModbusWriteCommand? ModbusWriteCommand { get; set; } = Communications.ModbusWriteCommand.WriteMultipleRegisters;
    }
}
