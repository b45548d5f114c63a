using System;

namespace Jalmenex.Updater
{
	/// <summary>
	/// Флаги атрибутов файла обновления.
	/// </summary>
	[Flags]
	public enum Flags : int
	{
		/// <summary>
		/// Пустой флаг.
		/// </summary>
		None = 0,

		/// <summary>
		/// Это исполняемый файл, который необходимо запустить после завершения обновления.
		/// </summary>
		PostExecutable = 1,

		/// <summary>
		/// Это файл, который должен быть удалён.
		/// </summary>
		Delete = 2,

		/// <summary>
		/// Если этот файл был обновлён, то процесс обновления завершается.
		/// </summary>
		BreakIfUpdated = 4
	}
}
