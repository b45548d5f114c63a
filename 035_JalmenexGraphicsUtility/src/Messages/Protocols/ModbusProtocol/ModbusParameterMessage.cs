/*
 * Modbus parameter data: an optional register address, byte and word order flags, the read
 * command, the data length and converter details.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol
{
    using System;
    using AddParameterMesage.Models;
    using CommonConfiguration.Communications;
    using Configurer.CommonObjects.ConfigurationClasses;
    using Converter.Models;

    public class ModbusParameterMessage : ParameterMessage
    {
        public ModbusParameterMessage(Guid id, string name, string fullName, ElementType elementType, object defaultValue)
            : base(id, name, fullName, elementType, defaultValue)
        {
        }

        /// <summary>
        /// Nullable, so a parameter can be described without an address.
        /// </summary>
        public ushort? ModbusAddress { get; set; }

        public bool IsLittleEndian { get; set; }

        public bool IsLittleEndianWords { get; set; }

        public ModbusReadCommand ModbusReadCommand { get; set; }

        public ushort DataLength { get; set; }

        public ModbusConverterDataBase ModbusConverterData { get; set; }
    }
}
