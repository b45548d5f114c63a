using DevExpress.Mvvm;
using FenleLix.Localization.Properties;
using FenleLix.ViewModels;
using FenleLix.ViewModels.SettingsViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Configurer.CommonObjects.UnitTesting;

namespace FenleLix.InfrastructureLayer.Adapters.Presenters
{
    /// <summary>
    /// Презентер окна настроек ПО
    /// </summary>
    public class SettingsViewPresenter
    {
        private readonly MainWindowViewModel _parentViewModel;
        private readonly SettingsViewModel _settingsViewModel;
        private readonly IRestartApplicationService _restartApplicationService;

        /// <summary>
        /// Конструктор <see cref="SettingsViewPresenter"/>
        /// </summary>
        /// <param name="parentViewModel"><see cref="MainWindowViewModel"/></param>
        /// <param name="settingsViewModel">Viewmodel окна настроек <see cref="SettingsViewModel"/></param>
        /// <param name="restartApplicationService">Сервис перезапуска приложения</param>
        public SettingsViewPresenter(MainWindowViewModel parentViewModel, SettingsViewModel settingsViewModel,
            IRestartApplicationService restartApplicationService)
        {
            // The apply callbacks are attached to the settings view model here, so its buttons act
            // only after this presenter has been constructed.
            _parentViewModel = parentViewModel;
            _settingsViewModel = settingsViewModel;
            _settingsViewModel.ApplySettingsAction = ApplySettings;
            _settingsViewModel.ApplyRestartSettingsAction = ApplyRestartSettings;
            _restartApplicationService = restartApplicationService;
        }

        /// <summary>
        /// Отобразить диалог настроек
        /// </summary>
        public void ShowDialog()
        {
            // Passes no buttons, so applying or closing is left to the settings view model's own
            // actions.
            _parentViewModel.SettingsDialogService.ShowDialog(
                new List<UICommand>(),
                Resources.SettingsWindowTitle,
                _settingsViewModel);
        }

        /// <summary>
        /// Применить изменения в настройках
        /// </summary>
        /// <param name="settings">Список изменяемых настроек</param>
        /// <param name="currentWindowService">Сервис закрытия окна</param>
        private void ApplySettings(ObservableCollection<ISetting> settings, ICurrentWindowService currentWindowService)
        {
            // The window stays open when saving fails, so the user can correct the values or
            // cancel.
            if (SaveSettings(settings))
            {
                currentWindowService.Close();
            }
        }

        /// <summary>
        /// Применить изменения в настройках и перезагрузить программные зависимости
        /// </summary>
        /// <param name="settings">Список изменяемых настроек</param>
        /// <param name="currentWindowService">Сервис закрытия окна</param>
        private async Task ApplyRestartSettings(ObservableCollection<ISetting> settings, ICurrentWindowService currentWindowService)
        {           
            // The window is closed before the restart is awaited, and the restart runs only after
            // a successful save.
            if (SaveSettings(settings))
            {
                currentWindowService.Close();
                await _restartApplicationService.Restart();
            }
        }

        /// <summary>
        /// Сохранить изменения в настройках
        /// </summary>
        /// <param name="settings">Список изменяемых настроек</param>
        private bool SaveSettings(ObservableCollection<ISetting> settings)
        {
            // Settings are saved in order. A failure stops at that setting, and settings saved
            // before it are not rolled back.
            try
            {
                foreach (var setting in settings)
                {
                    // A setting that needs a restart is saved even when it is not marked as
                    // changed.
                    if (setting.IsChanged || setting.IsNeedToRestart)
                    {
                        setting.SaveChanged();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception is turned into one notification, and false tells the caller to
                // keep the window open.
                _parentViewModel.NotificationService.CreateCustomJalmenexNotification(Resources.SettingsNotApplay,
                    string.Format(Resources.SettingsNotApplayNotification, global::FenleLix.Brand.Properties.Resources.ConfigureAppNameGenitive)).ShowAsync();

                return false;
            }
            return true;
        }
    }
}
