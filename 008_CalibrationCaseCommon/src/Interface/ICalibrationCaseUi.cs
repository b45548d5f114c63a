using DevExpress.Mvvm;
using Jalmenex.Common.CommonResources.CustomMessageBox;

namespace CalibrationCaseCommon.Interface
{
    /// <summary>
    /// Определяет интерфейс сервисов уведомлений, сообщений и диспетчера.
    /// </summary>
    public interface ICalibrationCaseUi
    {
        /// <summary>
        /// Сервис уведомлений.
        /// </summary>
        INotificationService NotificationService { get; }

        /// <summary>
        /// Сервис сообщений.
        /// </summary>
        ICustomMessageBoxService MessageBoxService { get; }

        /// <summary>
        /// Журнал операций над калибровочным параметром.
        /// </summary>
        ICaseLogger CaseLogger { get; }

        /// <summary>
        /// Диспетчер событий.
        /// </summary>
        IDispatcherService DispatcherService { get; }

        /// <summary>
        /// Отображает уведомление к графической форме.
        /// </summary>
        void ShowNotification(object viewModel);
    }
}
