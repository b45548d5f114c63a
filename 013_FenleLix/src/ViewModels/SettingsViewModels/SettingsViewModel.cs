using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Communications.Timeouts;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Classes;

namespace FenleLix.ViewModels.SettingsViewModels
{
    /// <summary>
    /// Окно настроек ПО: the language and the common settings (timeouts and the watch delay).
    /// What applying does is set by <see cref="InfrastructureLayer.Adapters.Presenters.SettingsViewPresenter"/>.
    /// </summary>
    [POCOViewModel]
    public class SettingsViewModel
    {
        public SettingsViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            Settings = new ObservableCollection<ISetting>
            {
                new LocalizationSetting(),
                new CommonSetting(new ModbusReadWriteTimeout(), new JalmenexReadWriteTimeout(), new WatchDelay())
            };
            ApplyCommand = new AsyncCommand(Apply, CanApply);
            CancelCommand = new DelegateCommand(() => this.GetService<ICurrentWindowService>()?.Close());
        }

        public MainWindowViewModel ParentViewModel { get; }
        public ObservableCollection<ISetting> Settings { get; }
        public virtual ISetting SelectedSetting { get; set; }

        public Action<ObservableCollection<ISetting>, ICurrentWindowService> ApplySettingsAction { get; set; }
        public Func<ObservableCollection<ISetting>, ICurrentWindowService, Task> ApplyRestartSettingsAction { get; set; }

        public AsyncCommand ApplyCommand { get; }
        public DelegateCommand CancelCommand { get; }

        private bool CanApply() => Settings.OfType<CommonSetting>().All(setting => setting.IsValid);

        /// <summary>
        /// A changed setting that needs a restart applies through the restart action; otherwise
        /// the settings are applied and the window closed.
        /// </summary>
        public async Task Apply()
        {
            var windowService = this.GetService<ICurrentWindowService>();
            if (Settings.Any(setting => setting.IsChanged && setting.IsNeedToRestart))
                await ApplyRestartSettingsAction(Settings, windowService);
            else
                ApplySettingsAction(Settings, windowService);
        }
    }
}
