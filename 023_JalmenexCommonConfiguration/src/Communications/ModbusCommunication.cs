/*
 * Holds the Modbus addressing of a node: start register, register count, byte and word order, and
 * the read and write functions. Defaults are one register, little-endian words, holding-register
 * reads and multi-register writes. The identity hashes cover only register, length and read
 * function, so byte order, word order, write function and Id leave them unchanged.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Jalmenex.CommonConfiguration.Extensions;

namespace Jalmenex.CommonConfiguration.Communications
{
    [Serializable]
    public class ModbusCommunication : NodeCommunication
    {
        [XmlAttribute]
        [LocalizedDisplayName("RegisterValue")]
        public ushort Registry { get; set; }


        [XmlAttribute]
        [LocalizedDisplayName("RegistersLength")]
        public uint Length { get; set; } = 1;


        [XmlAttribute]
        [LocalizedDisplayName("IsLittleEndian")]
        public bool IsLittleEndian { get; set; }


        [XmlAttribute]
        [LocalizedDisplayName("IsLittleEndianWords")]
        public bool IsLittleEndianWords { get; set; } = true;


        [LocalizedDisplayName("ModbusReadFunction")]
        public ModbusReadCommand? ModbusReadCommand { get; set; } = Communications.ModbusReadCommand.ReadHoldingRegisters;


        [LocalizedDisplayName("ModbusWriteFunction")]
        public ModbusWriteCommand? ModbusWriteCommand { get; set; } = Communications.ModbusWriteCommand.WriteMultipleRegisters;

        public override object Clone()
        {
            // Id is set to a new Guid explicitly, so the clone gets its own Id.
            return new ModbusCommunication
            {
                Id = Guid.NewGuid(),
                Registry = this.Registry,
                Length = this.Length,
                ModbusReadCommand = this.ModbusReadCommand,
                ModbusWriteCommand = this.ModbusWriteCommand,
                IsLittleEndian = this.IsLittleEndian,
                IsLittleEndianWords = this.IsLittleEndianWords
            };
        }

        public override int GetIdentityHashCode()
        {
            // For example, register 100, length 1 and ReadHoldingRegisters (2) give 17 + 2300 + 23
            // + 46 = 2386.
            int hashCode = 17;

            hashCode += 23 * this.Registry.GetHashCode();
            hashCode += 23 * this.Length.GetHashCode();

            if (ModbusReadCommand != null)
            {
                hashCode += 23 * this.ModbusReadCommand.Value.GetHashCode();
            }

            return hashCode;
        }

        public override string GetIdentityHashCodeMd5() =>
            new List<object> { Registry, Length, this.ModbusReadCommand }.CalculateObjectCollectionHashMd5();
    }
}
