using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Jalmenex.Common.Tools.Serialization
{
    /// <summary>
    /// Packs data as the single entry of a zip archive and reads it back.
    /// </summary>
    public static class FileZipping
    {
        private const string EntryName = "data";

        public static byte[] Zip(byte[] data)
        {
            using (var stream = new MemoryStream())
            {
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                using (var entry = archive.CreateEntry(EntryName, CompressionLevel.Optimal).Open())
                {
                    entry.Write(data, 0, data.Length);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Throws InvalidDataException when the data is no zip archive or holds no entry.
        /// </summary>
        public static byte[] Unzip(byte[] archiveData)
        {
            using (var archive = new ZipArchive(new MemoryStream(archiveData), ZipArchiveMode.Read))
            {
                var entry = archive.Entries.FirstOrDefault() ?? throw new InvalidDataException("The archive holds no entry.");
                using (var entryStream = entry.Open())
                using (var result = new MemoryStream())
                {
                    entryStream.CopyTo(result);
                    return result.ToArray();
                }
            }
        }
    }
}
