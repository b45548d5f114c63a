using DevExpress.Mvvm;
using FenleLix.Properties;

namespace FenleLix.ViewModels
{
    /// <summary>
    /// Оповещение об обратной связи
    /// </summary>
    public class NotificationViewModel
    {
        /// <summary>
        /// Fixed at construction; the notification's outcome never changes afterward.
        /// </summary>
        private readonly bool _isPositive;

        public bool IsPositive
        {
            get { return _isPositive; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="isPositive">Выполненная операция или неуспешная</param>
        public NotificationViewModel(string header, string message, bool isPositive = true)
        {
            Message = message;
            Header = header;
            _isPositive = isPositive;
        }

        
        /// <summary>
        /// Текст уведомления
        /// </summary>
        public string Message
        {
            get; private set;
        }

        /// <summary>
        /// Заголовок уведомления
        /// </summary>
        public string Header
        {
            get; private set;
        }
    }
}
