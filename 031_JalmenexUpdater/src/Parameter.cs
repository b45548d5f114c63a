using System;

namespace Jalmenex.Updater
{
	/// <summary>
	/// Класс параметра.
	/// </summary>
	public sealed class Parameter
	{
		private string name;
		private string hash;
		private Flags flags;
		[NonSerialized]
		private string error;
		private string fullName;
		[NonSerialized]
		private string _version;
		private string fileComparison;
		[NonSerialized]
		private bool isUpdated;
		private bool _checkDisabled;

		/// <summary>
		/// Отключить отобразить.
		/// </summary>
		public bool CheckDisabled
		{
			get => _checkDisabled;
			set => _checkDisabled = value;
		}

		/// <summary>
		/// Имя обновления.
		/// </summary>
		public string SourceFileName { get; set; }

		/// <summary>
		/// Команда запуска.
		/// </summary>
		public string CommandArguments { get; set; }

		/// <summary>
		/// Завершено обновление.
		/// </summary>
		public bool IsUpdated { get => isUpdated; set => isUpdated = value; }

		/// <summary>
		/// Файл сравнения.
		/// </summary>
		public string FileComparison { get => fileComparison; set => fileComparison = value; }

		/// <summary>
		/// Версия.
		/// </summary>
		public string Version
		{
			get
			{
				// Never returns null; an empty string means no version was given.
				if ((!string.IsNullOrEmpty(_version)))
					return _version;
				return string.Empty;
			}
			set => _version = value;
		}

		/// <summary>
		/// Флаги.
		/// </summary>
		public Flags Flags { get => flags; set => flags = value; }
		/// <summary>
		/// Файл загружен.
		/// </summary>
		public string FileLoaded { get => fullName; set => fullName = value; }
		/// <summary>
		/// Ошибка.
		/// </summary>
		public string Error { get => error; set => error = value; }
		/// <summary>
		/// Чексумма файла в формате 16-ричного числа.
		/// </summary>
		public string Hash { get => hash; set => hash = value; }
		/// <summary>
		/// Имя файла.
		/// </summary>
		public string Name => name;

		/// <summary>
		/// Инициализирует класс по строке, описывающей обновляемый файл.
		/// </summary>
		/// <param name="attr">Это строка, содержащая имя, хэш, флаги.</param>
		public Parameter(string attr)
		{
			// attr is "name hash flags" split on single spaces, for example "app.exe ABCD
			// PostExecutable,Delete". Missing parts leave hash null and flags None. Flag names
			// ignore case, and an unknown flag throws ArgumentException.
			var args = attr.Split(' ');
			try
			{
				name = args[0];
				hash = args[1];
				flags = (Flags)Enum.Parse(typeof(Flags), args[2], true);
			}
			catch (IndexOutOfRangeException)
			{ }
		}
		/// <summary>
		/// Trace output shows entries by name.
		/// </summary>
		public override string ToString() => name;
	}
}
