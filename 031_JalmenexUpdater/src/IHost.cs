namespace Jalmenex.Updater
{
	/// <summary>
	/// Receives progress text; Run calls SetText only through the loader's captured synchronization
	/// context.
	/// </summary>
	public interface IHost
	{
		/// <summary>
		/// Набор текста.
		/// </summary>
		/// <param name="text">Текст.</param>
		void SetText(string text);
	}
}
