using System;

namespace Jalmenex.Updater
{
	/// <summary>
	/// Decides whether a remote version is newer than a local one.
	/// </summary>
	internal class VersionChecker
	{
		private readonly Version _baseVersion;

		/// <summary>
		/// Инициализация экземпляра.
		/// </summary>
		/// <param name="baseVersion">Исходная версия.</param>
		/// <exception cref="ArgumentNullException">Параметр <code>baseVersion</code> пуст.</exception>
		public VersionChecker(Version baseVersion)
		{
			_ = baseVersion ?? throw new ArgumentNullException(nameof(baseVersion));
			_baseVersion = baseVersion;
		}
		/// <summary>
		/// Проверка того, что новая версия выше исходной.
		/// </summary>
		/// <param name="newVersion">Новая версия.</param>
		/// <returns><code>true</code> если новая версия выше исходной, иначе <code>false</code>.</returns>
		public bool IsNewVersionHigher(Version newVersion)
		{
			// Components compare numerically in order: 1.2.0 < 1.10.0 is true. A missing component
			// ranks lower, so 1.2 < 1.2.0 is true. A null newVersion gives false.
			return _baseVersion < newVersion;
		}
	}
}
