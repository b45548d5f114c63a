/*
 * Describes the Jalmenex protocol for display with a one-item protocol summary and a read-only
 * table showing how each parameter is addressed. CreateCommunicationTable first defines seven
 * localized columns. It then asks ParameterInfoCreation for one row per parameter and adds only
 * the rows that come back. Columns are named from localized resources, and rows are filled through
 * the same resource keys, so the two must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using CommonFileConfigurationCommunication.Communications;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Services;
using FenleLix.Localization.Properties;

namespace CommonFileConfigurationCommunication.Services.JalmenexProtocol
{
    [DataContract(IsReference = true)]
    public class JalmenexProtocolInfo : IProtocolInfoService, IDeviceService
    {
        public JalmenexProtocolInfo(string jalmenexProtocol)
        {
            Name = jalmenexProtocol;
        }

        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// Сервис, предоставляющий информацию о протоколе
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

            // Parameters that do not use JalmenexParameterCommunication are left out of the table.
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
            // The channel index, parameter index and size columns are typed int; the other four
            // default to string.
            table.Columns.AddRange(new[]
            {
                new DataColumn(Resources.Parameter),
                new DataColumn(Resources.Group),
                new DataColumn(Resources.Name),
                new DataColumn(Resources.IndexChanel, typeof(int)),
                new DataColumn(Resources.IndexParameter, typeof(int)),
                new DataColumn(Resources.DataType),
                new DataColumn(Resources.SizeByte, typeof(int))
            });
            // DataColumnCollection enumerates items as object, hence the cast on each one before
            // it is made read-only.
            foreach (var column in table.Columns)
                ((DataColumn)column).ReadOnly = true;
        }

        private DataRow ParameterInfoCreation(DataTable table, Parameter parameter)
        {
            if (!(parameter.CommunicationParameters is JalmenexParameterCommunication comm))
                return null;
            var row = table.NewRow();
            row[Resources.Parameter] = parameter.Name;
            // Parent is used without a null check, so a parameter with no Parent throws
            // NullReferenceException here.
            row[Resources.Group] = parameter.Parent.Name;
            row[Resources.Name] = comm.Hash;
            row[Resources.IndexChanel] = comm.ChannelIndex;
            // A missing index leaves the cell as DBNull instead of writing a value.
            if (comm.Index.HasValue)
                row[Resources.IndexParameter] = comm.Index;
            row[Resources.DataType] = comm.Converter.JalmenexType;
            // A DataLength of -1 leaves the size cell empty; a converter with DataLength 4, for
            // example, shows 4.
            if (comm.Converter.DataLength != -1)
                row[Resources.SizeByte] = comm.Converter.DataLength;
            return row;
        }
    }
}
