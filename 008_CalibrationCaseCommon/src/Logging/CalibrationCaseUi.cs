/*
 * Holds the notification, message box, dispatcher and case logger services behind
 * ICalibrationCaseUi. They are set through the constructors, the public setters or InitServuceUi.
 * ShowNotification hands the notification to the dispatcher, so the notification service is used
 * on the dispatcher's thread.
 */
using DevExpress.Mvvm;
using CalibrationCaseCommon.Interface;
using Jalmenex.Common.CommonResources.CustomMessageBox;

namespace CalibrationCaseCommon.Logging
{
    public class CalibrationCaseUi : ICalibrationCaseUi
    {
        /// <summary>
        /// Задаёт сервисы уведомлений, сообщений и диспетчера.
        /// </summary>
        public void InitServuceUi(INotificationService notification, ICustomMessageBoxService messageBox, IDispatcherService dispatcher)
        {
            // CaseLogger is left as it was, so this can follow the constructor that sets only the
            // logger.
            NotificationService = notification;
            MessageBoxService = messageBox;
            DispatcherService = dispatcher;
        }

        /// <summary>
        /// Сервис уведомлений.
        /// </summary>
        public INotificationService NotificationService { get; set; }

        /// <summary>
        /// Сервис сообщений.
        /// </summary>
        public ICustomMessageBoxService MessageBoxService { get; set; }

        /// <summary>
        /// Журнал операций над калибровочным параметром.
        /// </summary>
        public ICaseLogger CaseLogger { get; set; }

        /// <summary>
        /// Диспетчер событий.
        /// </summary>
        public IDispatcherService DispatcherService { get; set; }

        /// <summary>
        /// Leaves all four services null until they are assigned.
        /// </summary>
        public CalibrationCaseUi()
        { }

        /// <summary>
        /// Sets only the logger; ShowNotification does nothing until the dispatcher is set.
        /// </summary>
        public CalibrationCaseUi(ICaseLogger caseLogger)
        {
            CaseLogger = caseLogger;
        }

        public CalibrationCaseUi(INotificationService notification, ICustomMessageBoxService messageBox, ICaseLogger caseLogger, IDispatcherService dispatcher)
        {
            NotificationService = notification;
            MessageBoxService = messageBox;
            CaseLogger = caseLogger;
            DispatcherService = dispatcher;
        }

        /// <summary>
        /// Отображает уведомление к графической форме.
        /// </summary>
        /// <param name="viewModel">Выводимое уведомление.</param>
        public void ShowNotification(object viewModel)
        {
            // Returns without waiting, and nothing happens when either the dispatcher or the
            // notification service is null.
            DispatcherService?.BeginInvoke(() =>
                NotificationService?.CreateCustomNotification(viewModel).ShowAsync());
        }
    }
}
