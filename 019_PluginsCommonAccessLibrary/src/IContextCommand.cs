using System.Windows.Input;
using System.Windows.Media;

namespace PluginsCommonAccessLibrary
{
    /// <summary>
    /// Интерфейс, описывающий контекстное меню
    /// </summary>
    public interface IContextCommand
    {
        /// <summary>
        /// Текст
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Всплывающая подсказка
        /// </summary>
        string Tooltip { get; }

        /// <summary>
        /// Команда
        /// </summary>
        ICommand Command { get; }

        /// <summary>
        /// Изображение катринки
        /// </summary>
        ImageSource Icon { get; }

        /// <summary>
        /// Сочетание клавиш
        /// </summary>
        KeyGesture KeyGesture { get; }
    }
}
