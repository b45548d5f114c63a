using DevExpress.Mvvm;
using Jalmenex.Common.CommonResources.CustomMessageBox;

namespace CalibrationUtilityTool.CommonResources.ViewModel
{
    /// <summary>
    /// Base of the calibration tool's main view models: the services their views declare, and the
    /// Loaded hook the view calls through LoadedCommand.
    /// </summary>
    public abstract class MainViewModelBase : ViewModelBase
    {
        protected INotificationService NotificationService => ServiceContainer.GetService<INotificationService>();

        protected ICustomMessageBoxService MessageBoxService => ServiceContainer.GetService<ICustomMessageBoxService>();

        protected IDispatcherService DispatcherService => ServiceContainer.GetService<IDispatcherService>();

        public void Loaded()
        {
            OnLoaded();
        }

        protected virtual void OnLoaded()
        {
        }
    }
}
