using System;
using System.IO;
using System.Security.Cryptography;

namespace Jalmenex.Updater
{
	/// <summary>
	/// Класс хаша.
	/// </summary>
	public static class Hash
	{
		/// <summary>
		/// Вычисляет контрольную сумму файла по алгоритму <see cref="MD5"/>E.
		/// </summary>
		/// <param name="path">Путь к файлу, для которого необходимо подсчитать контрольную сумму.</param>
		/// <returns>Контрольная сумма в виде строки в 16-ричном представлении.</returns>
		/// <exception cref="UpdaterException">Ошибка ввода/вывода, неверный путь или отсутствие доступа к файлу.</exception>
		public static string ComputeMD5Checksum(string path)
		{
			try
			{
				// Only I/O, path and access errors are wrapped in UpdaterException; any other
				// exception passes through unchanged.
				using (var fs = File.OpenRead(path))
				using (var md5 = new MD5CryptoServiceProvider())
				{
					// The whole file is held in memory, and the int cast limits it to lengths
					// below 2 GB.
					var fileData = new byte[fs.Length];
					fs.Read(fileData, 0, (int)fs.Length);
					// Produces uppercase hex without separators: 16 hash bytes become 32
					// characters.
					var checkSum = BitConverter.ToString(md5.ComputeHash(fileData)).Replace("-", string.Empty);
					return checkSum;
				}
			}
			catch (IOException ex)
			{ throw new UpdaterException(ex.Message, ex); }
			catch (ArgumentException ex)
			{ throw new UpdaterException(ex.Message, ex); }
			catch (UnauthorizedAccessException ex)
			{ throw new UpdaterException(ex.Message, ex); }
		}
	}
}
