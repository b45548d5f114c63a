/*
 * Describes the Modbus RTU protocol for display with a one-item summary naming the protocol and a
 * read-only table of each parameter's register mapping. CreateCommunicationTable defines ten
 * localized columns, then asks ParameterInfoCreation for a row per parameter and adds only the
 * non-null rows. Parameters that do not use ModbusParameterCommunication are therefore left out.
 * Each row shows the address in decimal and hex, the cell count, the read and write function
 * names, the byte and word order and the data type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Services;
using FenleLix.Localization.Properties;
using Adjustment.ModbusConfigurations.Communications;

namespace CommonFileConfigurationCommunication.Services.ModbusRtu
{
    [DataContract(IsReference = true)]
    public class ModbusProtocolInfo : IProtocolInfoService, IDeviceService
    {
        public ModbusProtocolInfo(string modbusRtu)
        {
            Name = modbusRtu;
        }

        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// A new list is built on each get, so every caller receives its own instance.
        /// </summary>
        public IReadOnlyList<Tuple<string, string>> ProtocolInformation => 
            new List<Tuple<string, string>>
            {
                new Tuple<string, string>(Resources.Protocol, Name)
            };

        public DataTable CreateCommunicationTable(IEnumerable<Parameter> parameters)
        {
            var result = new DataTable();
            InitColumns(result);

            foreach (var parameter in parameters)
            {
                var item = ParameterInfoCreation(result, parameter);
                if (item != null)
                    result.Rows.Add(item);
            }

            return result;
        }

        private void InitColumns(DataTable table)
        {
            // Address and cell count are ushort columns; the other eight columns default to
            // string.
            table.Columns.AddRange(new[]
            {
                new DataColumn(Resources.Parameter),
                new DataColumn(Resources.Group),
                new DataColumn(Resources.Address, typeof(ushort)),
                new DataColumn(Resources.AddressHex),
                new DataColumn(Resources.CellCount, typeof(ushort)),
                new DataColumn(Resources.ReadFunction),
                new DataColumn(Resources.WriteFunction),
                new DataColumn(Resources.ByteOrder),
                new DataColumn(Resources.WordOrder),
                new DataColumn(Resources.DataType)
            });
            foreach (var column in table.Columns)
                ((DataColumn)column).ReadOnly = true;
        }

        private DataRow ParameterInfoCreation(DataTable table, Parameter parameter)
        {
            if (!(parameter.CommunicationParameters is ModbusParameterCommunication comm))
                return null;
            var row = table.NewRow();
            row[Resources.Parameter] = parameter.Name;
            row[Resources.Address] = comm.ModbusAddress.Value;
            // X4 pads the address to four uppercase hex digits; for example, address 300 shows as
            // 0x012C and address 65535 as 0xFFFF.
            row[Resources.AddressHex] = $"0x{comm.ModbusAddress.Value:X4}";
            row[Resources.CellCount] = comm.DataLength;
            row[Resources.ReadFunction] = comm.ReadFunctionName;
            row[Resources.WriteFunction] = comm.WriteFunctionName;
            row[Resources.DataType] = comm.DataType;
            // Byte order and word order are chosen independently from two flags, so a row can show
            // little-endian bytes together with big-endian words.
            row[Resources.ByteOrder] = comm.IsLittleEndian ? Resources.LittleEndianByte : Resources.BigEndianByte;
            row[Resources.WordOrder] = comm.IsLittleEndianWords ? Resources.LittleEndianWord : Resources.BigEndianWord;
            // Unlike the Jalmenex table, a missing Parent gives an empty group here instead of an
            // exception.
            row[Resources.Group] = parameter.Parent?.Name;
            return row;
        }
    }
}
