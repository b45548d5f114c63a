using DevExpress.Mvvm;
using FenleLix.ViewModels;

namespace FenleLix
{
    /// <summary>
    /// Расширения для создания оповещений на экране
    /// </summary>
    public static class DevexpressNotificationHelpers
    {
        /// <summary>
        /// Создать оповещение
        /// </summary>
        /// <param name="isPositive">Положительный ли результат или нет - меняет цвет оповещения со светлосинего на бледнооранжевый</param>
        public static INotification CreateCustomJalmenexNotification(this INotificationService service,
            string header, string message, bool isPositive = true)
        {
            // The view model becomes the content of a custom notification, so the template
            // registered with the service decides how header, message and outcome are shown.
            return service.CreateCustomNotification(new NotificationViewModel(header, message, isPositive));
        }
    }
}
