/*
 * Loads a device configuration from an XML file, or pulls only its header attributes without
 * parsing the whole document. ReadConfiguration deserializes the full tree. ReadMetaData reads
 * just the second line, taking the first line to be the XML declaration and the second to hold the
 * root element's attributes.
 */
namespace Jalmenex.CommonConfiguration
{
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Serialization;

    public static class ConfigurationReader
    {
        public static DeviceConfiguration ReadConfiguration(string filePath)
        {
            using var stream = new FileStream(filePath, FileMode.Open);
            // With DtdProcessing.Prohibit the reader throws XmlException if the file holds a DTD,
            // and the null resolver stops it loading external resources.
            using var reader = XmlReader.Create(stream,
                new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
            var xmlSerializer = new XmlSerializer(typeof(DeviceConfiguration),
                new[] { typeof(DataTypes.FixPoint), typeof(DataTypes.Enumeration) });
            return (DeviceConfiguration)xmlSerializer.Deserialize(reader);
        }

        public static void ReadMetaData(string filePath, out Guid uniqueId, out string name, out string version,
            out string hash)
        {
            var info = new FileInfo(filePath);
            // These values are kept when a pattern is absent: an empty Guid, the bare file name
            // and empty strings.
            uniqueId = Guid.Empty;
            name = Path.GetFileName(filePath);
            version = string.Empty;
            hash = string.Empty;
            using var stream = info.OpenRead();
            using var sr = new StreamReader(stream);
            string str = null;
            for (var i = 0; i < 2; i++)
                str = sr.ReadLine();

            var uniqueIdMatch = Regex.Match(str, "UniqueId=\"(.*?)\"", RegexOptions.None);
            // Each pattern takes its first match up to the next quote. A malformed UniqueId makes
            // Guid.Parse throw FormatException.
            if (uniqueIdMatch.Success) uniqueId = Guid.Parse(uniqueIdMatch.Groups[1].Value);

            var nameMatch = Regex.Match(str, "Name=\"(.*?)\"", RegexOptions.None);
            if (nameMatch.Success) name = nameMatch.Groups[1].Value;

            var versionMatch = Regex.Match(str, "Version=\"(.*?)\"", RegexOptions.None);
            if (versionMatch.Success) version = versionMatch.Groups[1].Value;

            var hashMatch = Regex.Match(str, "Hash=\"(.*?)\"", RegexOptions.None);
            if (hashMatch.Success) hash = hashMatch.Groups[1].Value;
        }
    }
}
