/*
 * Turns time-stamped archive readings into a UTF-8 CSV byte array. The constructor keeps the full
 * parameter list and copies the readings into a dictionary sorted by timestamp. SerializeArchive
 * builds the text with CreateCsvFile and then encodes it. Each parameter gets a value column and a
 * quality column, and a timestamp with no reading for a parameter gets the UNDEFINED marker.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using FenleLix.Localization.Properties;

namespace Configurer.CommonObjects.ArchiveClasses
{
    public class Archive
    {
        /// <summary>
        /// The current culture's list separator is the field delimiter, so the same archive uses
        /// commas under one culture and semicolons under another.
        /// </summary>
        private readonly string _csvDelimeter = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        private const string NoValue = "UNDEFINED";

        public const string GeneralGood = "GOOD";
        public const string GeneralBad = "BAD";

        public Archive(
            IReadOnlyList<string> allParameters,
            IDictionary<DateTime, ICollection<ArchiveValue>> values,
            string source)
        {
            AllParameters = allParameters;
            // Copying into a SortedDictionary makes CSV rows come out in ascending timestamp
            // order, whatever order the caller's dictionary had.
            Values = new SortedDictionary<DateTime, ICollection<ArchiveValue>>(values);
            Source = source;
        }

        public IReadOnlyList<string> AllParameters { get; }
        public IDictionary<DateTime, ICollection<ArchiveValue>> Values { get; }
        public string Source { get; }

        public byte[] SerializeArchive()
        {
            var csvArchive = CreateCsvFile();

            var data = Encoding.UTF8.GetBytes(csvArchive);

            // The UTF-8 byte-order mark (EF BB BF) goes before the encoded text.
            byte[] result = Encoding.UTF8.GetPreamble().Concat(data).ToArray();

            return result;
        }

        private string CreateCsvFile()
        {
            var csv = new StringBuilder();
            var header = new StringBuilder();

            header.Append(Resources.DateTime + _csvDelimeter);
            foreach (var parameter in AllParameters)
            {
                // Every field, including the last one, is followed by the delimiter, so the header
                // and every row end with a trailing delimiter.
                header.Append($"{parameter}.{Resources.Value}" +
                    _csvDelimeter + $"{parameter}.{Resources.ArchiveQuality}" + _csvDelimeter);
            }
            csv.AppendLine(header.ToString());

            foreach (var dateTime in Values.Keys)
            {
                var line = new StringBuilder();
                // The timestamp is written with the current culture's default DateTime format.
                line.Append($"{dateTime}{_csvDelimeter}");
                foreach (var parameter in AllParameters)
                {
                    // Only the first reading whose name matches is used. For parameters A and B, a
                    // delimiter ";" and only A=5 GOOD present, the row is
                    // "time;5;GOOD;;UNDEFINED;".
                    var parValue = Values[dateTime].FirstOrDefault(par => par.Name == parameter);
                    line.Append(parValue == null ?
                        $"{_csvDelimeter}{NoValue}{_csvDelimeter}" : $"{parValue.Value}{_csvDelimeter}{parValue.Commentary}{_csvDelimeter}");
                }

                csv.AppendLine(line.ToString());
            }

            return csv.ToString();
        }
    }
}
