/*
 * Turns a stored calibration blob into text lines. ReadCalibration decrypts the bytes with the
 * given password and no padding mode, gunzips the result and decodes it as UTF-8 text split into
 * lines.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CommonMxCommunication.Helpers;


namespace Adjustment.CommonMxCommunication
{
    public class CalibDeviceSerializer
    {
        private readonly byte[] _deviceCalib;
        private readonly string _version;


        public CalibDeviceSerializer(byte[] deviceCalib, string version)
        {
            _deviceCalib = deviceCalib;
            _version = version;
        }

        /// <summary>
        /// StringSplitOptions.None keeps empty entries, so text ending in a newline yields a
        /// trailing empty string. Only Environment.NewLine splits, so lines separated another way
        /// stay joined.
        /// </summary>
        public IEnumerable<string> ReadCalibration(string password)
        {
            var encryptedData = CryptoHelper.Decrypt(_deviceCalib, password, PaddingMode.None);
            var compressedData = Unzip(encryptedData);
            return Encoding.UTF8.GetString(compressedData).Split(
                new string[] {System.Environment.NewLine}, System.StringSplitOptions.None);
        }

        /// <summary>
        /// Decompresses a whole gzip stream into a new array; ToArray copies the full buffer
        /// whatever Position is.
        /// </summary>
        private byte[] Unzip(byte[] bytes)
        {
            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream())
            {
                using (var gs = new GZipStream(msi, CompressionMode.Decompress))
                {
                    gs.CopyTo(mso);
                    mso.Position = 0;
                    return mso.ToArray();
                }
            }
        }
    }
}
