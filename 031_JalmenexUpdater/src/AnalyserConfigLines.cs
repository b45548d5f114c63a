/*
 * Turns each configuration line into at most one Parameter: the line is split on ';' into "key:
 * value" pairs, a "file" pair builds the Parameter from its value, and other keys set its
 * properties. Because those keys need the Parameter, "file" must come first on the line, else
 * UpdaterException is thrown.
 */
using System;
using System.Collections.Generic;

namespace Jalmenex.Updater
{
	/// <summary>
	/// Разборщик строк конфигурационного файла.
	/// </summary>
	internal sealed class AnalyserConfigLines
	{
		private AnalyserConfigLines()
		{ }

		/// <summary>
		/// Разбор строк.
		/// </summary>
		/// <param name="lines">Строки конфигурационного файла.</param>
		/// <param name="parameters">Список для хранения спаршенных данных из файла конфигурации.</param>
		/// <exception cref="InvalidOperationException">Один аргумент обязателен.</exception>
		/// <exception cref="UpdaterException">Файл конфигурации поврежден.</exception>
		internal static void Analysis(IEnumerable<string> lines, IList<Parameter> parameters)
		{
			foreach (var line in lines)
			{
				Parameter param = null;

				foreach (var arg in line.Split(';'))
				{
					var pair = arg.Trim().Split(':');
					if (pair.Length < 2)
						throw new InvalidOperationException("Один аргумент обязателен.");

					// Only the text between the first and second colon is kept, so a value
					// containing ':' is cut there.
					var value = pair[1].Trim();
					// Keys are compared in lower case, so "Version" and "VERSION" match; unknown
					// keys are skipped.
					switch (pair[0].ToLower())
					{
						case "file":
							if (pair.Length < 2 || string.IsNullOrEmpty(pair[1]))
								throw new UpdaterException(Properties.Resources.String7);
							param = new Parameter(value);
							break;

						case "version":
							if (param == null)
								throw new UpdaterException(Properties.Resources.String9);
							param.Version = value;
							break;

						case "filecomparison":
							if (param == null)
								throw new UpdaterException(Properties.Resources.String9);
							param.FileComparison = value;
							break;

						case "commandarguments":
							if (param == null)
								throw new UpdaterException(Properties.Resources.String9);
							// Flags come from the "file" value, so "file: app.exe HASH
							// PostExecutable; CommandArguments: -x" passes, while the same line
							// without PostExecutable throws.
							if ((param.Flags & Flags.PostExecutable) == 0)
								throw new UpdaterException(Properties.Resources.String10);
							param.CommandArguments = value;
							break;

						case "sourcefilename":
							if (param == null)
								throw new UpdaterException(Properties.Resources.String9);
							param.SourceFileName = value;
							break;

						case "disabled":
							if (param == null)
								throw new UpdaterException(Properties.Resources.String9);
							// Convert.ToBoolean accepts only "true" or "false" in any case; other
							// text throws FormatException.
							param.CheckDisabled = Convert.ToBoolean(value);
							break;
					}
				}

				if (param != null)
					parameters.Add(param);
			}
		}
	}
}
