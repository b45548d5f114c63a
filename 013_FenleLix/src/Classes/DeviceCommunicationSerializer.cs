/*
 * Builds a CSV file in memory: the device name line, one line per protocol info pair, a blank
 * line, a header of column captions, then one line per table row, with values formatted in the
 * current culture. The result is the UTF-8 bytes preceded by the byte order mark.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FenleLix.Classes
{
    /// <summary>
    /// Writes a device's protocol information and parameter table as a CSV file (UTF-8), with the
    /// list separator of the current culture.
    /// </summary>
    public class DeviceCommunicationSerializer
    {
        private readonly string _deviceName;
        private readonly IReadOnlyList<Tuple<string, string>> _protocolInfo;
        private readonly DataTable _table;

        public DeviceCommunicationSerializer(string deviceName, IReadOnlyList<Tuple<string, string>> protocolInfo, DataTable table)
        {
            _deviceName = deviceName;
            _protocolInfo = protocolInfo;
            _table = table;
        }

        public string Filter => "CSV (*.csv)|*.csv";

        public byte[] Serialize()
        {
            // The culture's list separator (";" in many European cultures, "," in English ones)
            // lets a spreadsheet in that locale split the columns.
            var separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            var text = new StringBuilder();
            text.AppendLine(Quote(_deviceName, separator));
            foreach (var info in _protocolInfo)
                text.AppendLine(Quote(info.Item1, separator) + separator + Quote(info.Item2, separator));
            text.AppendLine();
            // Captions are used, not column names.
            text.AppendLine(string.Join(separator, _table.Columns.Cast<DataColumn>().Select(column => Quote(column.Caption, separator))));
            foreach (DataRow row in _table.Rows)
                text.AppendLine(string.Join(separator, row.ItemArray.Select(item => Quote(Convert.ToString(item, CultureInfo.CurrentCulture), separator))));
            // The UTF-8 preamble (EF BB BF) lets spreadsheet programs recognise the encoding of
            // non-ASCII names.
            return Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(text.ToString())).ToArray();
        }

        private static string Quote(string value, string separator)
        {
            value = value ?? string.Empty;
            // A value with the separator, a quote or a newline is wrapped in quotes and its quotes
            // doubled: with ";" the text a"b;c becomes "a""b;c". A null value gives an empty cell.
            return value.Contains(separator) || value.Contains("\"") || value.Contains("\n") ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }
    }
}
