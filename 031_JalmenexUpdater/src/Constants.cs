namespace Jalmenex.Updater
{
	/// <summary>
	/// Shared names. ConfigFileName is a bare file name with no folder part.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// Имя файла конфигурации.
		/// </summary>
		public const string ConfigFileName = "config.cfg";
	}
}
