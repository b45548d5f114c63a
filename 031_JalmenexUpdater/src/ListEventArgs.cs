using System;
using System.Collections.Generic;

namespace Jalmenex.Updater
{
	/// <summary>
	/// Предоставляет данные для события.
	/// </summary>
	/// <typeparam name="T">Тип данных элементов списка.</typeparam>
	public class ListEventArgs<T> : EventArgs
	{
		/// <summary>
		/// Список файлов.
		/// </summary>
		private readonly IList<T> _list;

		/// <summary>
		/// Список файлов.
		/// </summary>
		public IList<T> List => _list;

		/// <summary>
		/// Инициализирует класс с определенным списком.
		/// </summary>
		/// <param name="list">Список файлов.</param>
		public ListEventArgs(IList<T> list)
		{
			// The list is kept by reference, so handlers get the same list the loader built.
			_list = list;
		}
	}
}
