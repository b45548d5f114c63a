using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Jalmenex.MxProtocolCommon.Cryptography
{
    /// <summary>
    /// Шифрование файлов прибора паролем (DES-CBC). The plain data is padded with zeros to 8 bytes
    /// and followed by its length and CRC-32 (4 bytes each, little-endian); the key is the first 8
    /// bytes of the MD5 of the password in code page 1251. A wrong password fails the CRC check
    /// with CryptographicException.
    /// </summary>
    public class MxDesCrypter
    {
        private static readonly byte[] InitVector = Encoding.ASCII.GetBytes("MxFileIV");

        public byte[] Encrypt(byte[] data, string password)
        {
            var plain = new byte[(data.Length + 7) / 8 * 8 + 8];
            Array.Copy(data, plain, data.Length);
            BitConverter.GetBytes(data.Length).CopyTo(plain, plain.Length - 8);
            BitConverter.GetBytes(Crc32(data)).CopyTo(plain, plain.Length - 4);
            using (var des = CreateDes(password))
                return Transform(des.CreateEncryptor(), plain);
        }

        public byte[] Decrypt(byte[] data, string password)
        {
            if (data.Length < 8 || data.Length % 8 != 0)
                throw new CryptographicException("The file length does not fit the cipher.");
            byte[] plain;
            using (var des = CreateDes(password))
                plain = Transform(des.CreateDecryptor(), data);
            var length = BitConverter.ToInt32(plain, plain.Length - 8);
            if (length < 0 || length > plain.Length - 8)
                throw new CryptographicException("Wrong password.");
            var result = plain.Take(length).ToArray();
            if (Crc32(result) != BitConverter.ToUInt32(plain, plain.Length - 4))
                throw new CryptographicException("Wrong password.");
            return result;
        }

        private static DES CreateDes(string password)
        {
            var des = DES.Create();
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.None;
            using (var md5 = MD5.Create())
                des.Key = md5.ComputeHash(Encoding.GetEncoding(1251).GetBytes(password ?? string.Empty)).Take(8).ToArray();
            des.IV = InitVector;
            return des;
        }

        private static byte[] Transform(ICryptoTransform transform, byte[] data)
        {
            using (transform)
            using (var stream = new MemoryStream())
            {
                using (var crypto = new CryptoStream(stream, transform, CryptoStreamMode.Write))
                    crypto.Write(data, 0, data.Length);
                return stream.ToArray();
            }
        }

        private static uint Crc32(byte[] data)
        {
            var crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }

            return ~crc;
        }
    }
}
