/*
 * Encrypts and decrypts byte blocks with DES, framing the data so it needs no cipher padding and
 * can be checked after decryption. Encrypt zero-pads, appends the length and a CrcGenerator
 * checksum, then calls EncryptToBytes; Decrypt reverses this through DecryptFromBytes and verifies
 * the checksum. Both take the 8-byte key from GetKeyHash, or DefaultHash when the password is null
 * or empty, with the same fixed ASCII IV.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace CommonMxCommunication.Helpers
{
	public static class CryptoHelper
	{
		/// <summary>
		/// Key used when no password is given; DES keys are eight bytes.
		/// </summary>
		private static readonly byte[] DefaultHash = 
		{
			0x01, 0x02, 0x03, 0x04,
			0x05, 0x06, 0x07, 0x08
		};
		public static byte[] Encrypt(byte[] plainData, string userPassword, PaddingMode padding = PaddingMode.None)
		{
			var crc = CrcGenerator.Compute(0xedb88320, 0xFFFFFFFF, plainData);
			var dataWithSize = plainData.ToList();
			var lenght = dataWithSize.Count;
			// Pads to whole 8-byte DES blocks; with the 8 trailer bytes the total stays a multiple
			// of 8, so 5 bytes become 8 + 4 + 4 = 16 and PaddingMode.None works.
			while (dataWithSize.Count%8 != 0)
			{
				dataWithSize.Add(0x00);
			}
			// Length and checksum are in BitConverter's machine byte order, and Decrypt reads them
			// back from the last eight bytes.
			dataWithSize.AddRange(BitConverter.GetBytes(lenght));
			dataWithSize.AddRange(BitConverter.GetBytes(crc));

			var keyHash = string.IsNullOrEmpty(userPassword) ? DefaultHash : GetKeyHash(userPassword);

			return EncryptToBytes(dataWithSize.ToArray(), keyHash, Encoding.ASCII.GetBytes("superkey"), padding);
		}

		public static byte[] Decrypt(byte[] cipherData, string userPassword, PaddingMode padding = PaddingMode.None)
		{
			var keyHash = string.IsNullOrEmpty(userPassword) ? DefaultHash : GetKeyHash(userPassword);

			var dataWithSize = DecryptFromBytes(cipherData, keyHash, Encoding.ASCII.GetBytes("superkey"), padding);
			var lenght = BitConverter.ToInt32(dataWithSize.Skip(dataWithSize.Length - 8).Take(4).ToArray(), 0);
			var crc = BitConverter.ToUInt32(dataWithSize.Skip(dataWithSize.Length - 4).ToArray(), 0);
			// Take(lenght) drops the zero padding and the trailer.
			var result = dataWithSize.Take(lenght).ToArray();

			// A wrong password or corrupted data usually shows up here as a checksum mismatch.
			if (CrcGenerator.Compute(0xedb88320, 0xFFFFFFFF, result) != crc)
				throw new CryptographicException();
			
			return result;
		}

		private static byte[] EncryptToBytes(byte[] plainData, byte[] key, byte[] iv, PaddingMode padding = PaddingMode.None)
		{
			if (plainData == null || plainData.Length <= 0)
				throw new ArgumentNullException(nameof(plainData));
			if (key == null || key.Length <= 0)
				throw new ArgumentNullException(nameof(key));
			if (iv == null || iv.Length <= 0)
				throw new ArgumentNullException(nameof(iv));

			byte[] encrypted;

			using (var des = DES.Create())
			{
				des.Key = key;
				des.IV = iv;
				des.Padding = padding;
				var encryptor = des.CreateEncryptor(des.Key, des.IV);

				using (var msEncrypt = new MemoryStream())
				{
					using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						csEncrypt.Write(plainData, 0, plainData.Length);
						csEncrypt.FlushFinalBlock();
						encrypted = msEncrypt.ToArray();
					}
				}
			}

			return encrypted;
		}

		private static byte[] DecryptFromBytes(byte[] cipherData, byte[] key, byte[] iv, PaddingMode padding = PaddingMode.None)
		{
			if (cipherData == null || cipherData.Length <= 0)
				throw new ArgumentNullException(nameof(cipherData));
			if (key == null || key.Length <= 0)
				throw new ArgumentNullException(nameof(key));
			if (iv == null || iv.Length <= 0)
				throw new ArgumentNullException(nameof(iv));

			using (var des = DES.Create())
			{
				des.Key = key;
				des.IV = iv;
				des.Padding = padding;
				var decryptor = des.CreateDecryptor(des.Key, des.IV);
				using (var ms = new MemoryStream())
				{
					// Decryption also runs through a write-mode CryptoStream; FlushFinalBlock
					// processes the last block before the buffer is read.
					using (var csEncrypt = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
					{
						csEncrypt.Write(cipherData, 0, cipherData.Length);
						csEncrypt.FlushFinalBlock();
						return ms.ToArray();
					}
				}
			}
		}

		private static byte[] GetKeyHash(string userPassword)
		{
			uint hash1 = 0;
			uint hash2 = 0;
			var keyBytes = Encoding.GetEncoding(1251).GetBytes(userPassword);
			// Even-index bytes feed hash1 and odd ones hash2, since i advances in the body and in
			// the loop header. Each step adds the byte, then subtracts the value rotated left by
			// 13 bits, wrapping: the single byte 0x61 gives hash1 = 0x61 - 0xC2000 = 0xFFF3E061
			// and leaves hash2 at 0.
			for (var i = 0; i < keyBytes.Length; ++i)
			{
				hash1 += keyBytes[i];
				hash1 -= (hash1 << 13) | (hash1 >> 19);
				++i;
				if (i >= keyBytes.Length)
					break;

				hash2 += keyBytes[i];
				hash2 -= (hash2 << 13) | (hash2 >> 19);
			}

			var hash1Bytes = BitConverter.GetBytes(hash1);
			var hash2Bytes = BitConverter.GetBytes(hash2);
			// Always 8 bytes, hash1 then hash2, in machine byte order.
			return new List<byte>(hash1Bytes).Concat(hash2Bytes).ToArray();
		}
	}
}
