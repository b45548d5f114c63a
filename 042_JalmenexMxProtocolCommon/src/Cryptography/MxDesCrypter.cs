using System.Security.Cryptography;
using CommonMxCommunication.Helpers;

namespace Jalmenex.MxProtocolCommon.Cryptography
{
    /// <summary>
    /// Шифрование файлов прибора паролем: DES with the device password, the file followed by its
    /// length and CRC, as CommonMxCommunication's CryptoHelper does it for the Mx device files. A
    /// wrong password fails the CRC check with CryptographicException.
    /// </summary>
    public class MxDesCrypter
    {
        public byte[] Encrypt(byte[] data, string password)
        {
            return CryptoHelper.Encrypt(data, password, PaddingMode.None);
        }

        public byte[] Decrypt(byte[] data, string password)
        {
            if (data.Length < 8 || data.Length % 8 != 0)
                throw new CryptographicException("The file length does not fit the cipher.");
            return CryptoHelper.Decrypt(data, password, PaddingMode.None);
        }
    }
}
