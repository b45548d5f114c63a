using System;
using System.Linq;
using System.Security.Cryptography;

namespace Jalmenex.Common.Tools.Crypto
{
    /// <summary>
    /// Makes the key a device keeps for its password (a salted PBKDF2 hash) and checks a password
    /// against it.
    /// </summary>
    public class CryptoService
    {
        /// <summary>
        /// A stored key is 48 bytes: 16 salt bytes followed by the 32-byte hash. Changing any
        /// constant here makes every stored key fail verification.
        /// </summary>
        private const int SaltSize = 16;
        private const int HashSize = 32;
        private const int Iterations = 10000;

        public byte[] GenerateHash(string password)
        {
            var salt = new byte[SaltSize];
            using (var random = RandomNumberGenerator.Create())
            {
                // A fresh salt per call means the same password gives a different key each time.
                random.GetBytes(salt);
            }
            return salt.Concat(Derive(password, salt)).ToArray();
        }

        public bool VerifyPassword(string password, byte[] key)
        {
            // A null or wrongly sized key fails rather than throws.
            if (key == null || key.Length != SaltSize + HashSize)
                return false;
            var hash = Derive(password, key.Take(SaltSize).ToArray());
            var difference = 0;
            // All 32 bytes are compared without early exit, so the time taken does not show where
            // a mismatch lies.
            for (var i = 0; i < HashSize; i++)
                difference |= hash[i] ^ key[SaltSize + i];
            return difference == 0;
        }

        private static byte[] Derive(string password, byte[] salt)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, Iterations))
            {
                return pbkdf2.GetBytes(HashSize);
            }
        }
    }
}
