using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System;
using System.Globalization;

namespace Jalmenex.CommonConfiguration.Extensions
{
    /// <summary>
    /// Class implements common hash methods
    /// </summary>
    public static class HashExtension
    {
        /// <summary>
        /// Calculates hash for collection as a simple XOR method
        /// </summary>
        /// <returns>The 32-bit signed hash</returns>
        public static int CalculateCollectionHash(this ICollection<int> src)
        {
            // XOR ignores order, and equal codes cancel in pairs. Example: {5, 5} gives 17, and an
            // empty collection also gives 17.
            return src.Aggregate(17, (total, nextCode) => unchecked(total ^ nextCode));
        }

        public static string CalculateStringCollectionHashMd5(this ICollection<string> src)
        {
            // The strings are joined without a separator, so their order matters. The result is
            // always 32 lowercase hex digits.
            var bytes = src.SelectMany(s => Encoding.Unicode.GetBytes(s)).ToArray();
            using(var md5 = MD5.Create())
            { 
                var hash = md5.ComputeHash(bytes);
                // Create a new Stringbuilder to collect the bytes 
                // and create a string.
                StringBuilder sBuilder = new StringBuilder();

                // Loop through each byte of the hashed data  
                // and format each one as a hexadecimal string. 
                foreach (byte t in hash)
                {
                    sBuilder.Append(t.ToString("x2"));
                }

                // Return the hexadecimal string. 
                return sBuilder.ToString();
            }
        }

        public static string CalculateCollectionHashMd5Xor(this ICollection<string> src)
        {
            var bytesArrays = new byte[src.Count][];
            int index = 0; 
            foreach (var s in src.ToArray())
            {
                bytesArrays[index++] = Encoding.Unicode.GetBytes(s).ToArray();
            }

            var result = new byte[64];

            // Each string must encode to at least 64 bytes (32 UTF-16 characters), or the index
            // throws. "X" has no width, so 0x0A prints as "A" and the output length varies.
            for (int i = 0; i < 64; i++)
              for(int j=0; j<src.Count; j++)
                 result[i] = (byte) (result[i] ^ bytesArrays[j][i]);

            StringBuilder sBuilder = new StringBuilder();

            foreach (var t in result)
            {
                sBuilder.Append(t.ToString("X"));
            }
            return sBuilder.ToString();
        }

        public static string CalculateObjectCollectionHashMd5(this ICollection<object> src)
        {
            // The invariant culture keeps numbers the same on every machine, e.g. 1.5 always gives
            // "1.5". A null item throws.
            return src.Select((o) =>
                ((o as IFormattable)?.ToString(null, CultureInfo.InvariantCulture) ?? o.ToString())
            ).ToList().CalculateStringCollectionHashMd5();
        }

        public static int CalculateHash(this object src)
        {
            var str = (src as IFormattable)?.ToString(null, CultureInfo.InvariantCulture) ?? src.ToString();
            // Every UTF-16 byte is XORed into 17, so the result stays between 0 and 255. Example:
            // "A" is the bytes 0x41 and 0x00, giving 17 ^ 65 ^ 0 = 80.
            var result = Encoding.Unicode
               .GetBytes(str)
               .Select((b) => (int)b).ToList().CalculateCollectionHash();
               return result;
        }
    }
}
