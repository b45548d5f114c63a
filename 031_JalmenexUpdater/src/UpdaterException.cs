using System;

namespace Jalmenex.Updater
{
	/// <summary>
	/// Класс обработки исключений обновления.
	/// </summary>
	public class UpdaterException : ApplicationException
	{
		/// <summary>
		/// Инициализирует экземпляр класса <see cref="UpdaterException"/> с пустым сообщением.
		/// </summary>
		public UpdaterException()
		{ }

		/// <summary>
		/// Инициализирует экземпляр класса <see cref="T:Jalmenex.Updater.UpdaterException"/> с указанным сообщением.
		/// </summary>
		/// <param name="message">Сообщение, информирующее об ошибке.</param>
		public UpdaterException(string message)
			: base(message)
		{ }
		/// <summary>
		/// Инициализирует экземпляр класса <see cref="T:Jalmenex.Updater.UpdaterException"/> с указанным сообщением и ссылкой на внутреннее исключение, которое является причиной этого исключения.
		/// </summary>
		/// <param name="message">Сообщение, обозначающее исключение.</param>
		/// <param name="innerException">Исключение, вызвавшее текущее исключение <see cref="UpdaterException"/>. Если параметр <code>innerException</code> не равен <code>null</code>, то текущее исключение возникает в блоке catch, обрабатывающем внутреннее исключение.</param>
		public UpdaterException(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}
}
