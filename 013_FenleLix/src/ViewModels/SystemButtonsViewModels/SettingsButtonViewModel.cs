/*
 * Builds the Settings entry of the system menu and opens the settings dialog when it is invoked.
 * The constructor keeps the restart service, which this class never calls itself but passes on to
 * SettingsViewPresenter. ShowSettings reports the click to analytics, creates a SettingsViewModel
 * over the parent view model and shows it through that presenter.
 */
using System;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Classes;
using FenleLix.InfrastructureLayer.Adapters;
using FenleLix.InfrastructureLayer.Adapters.Presenters;
using FenleLix.ViewModels.SettingsViewModels;
using UIThemes;

namespace FenleLix.ViewModels.SystemButtonsViewModels
{
    [POCOViewModel]
    public class SettingsButtonViewModel : BaseSystemButtonViewModel
    {
        private readonly IRestartApplicationService _restartApplicationService;

        protected SettingsButtonViewModel(MainWindowViewModel parentViewModel,
            IRestartApplicationService restartApplicationService)
        {
            _restartApplicationService = restartApplicationService ??
                                         throw new ArgumentNullException(nameof(restartApplicationService));
            ParentViewModel = parentViewModel ?? throw new ArgumentNullException(nameof(parentViewModel));
            // No can-execute delegate is given, so whether the command is enabled does not depend
            // on the project. No key gesture or small icon is set.
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(ShowSettings),
                EnabledTooltip = string.Format("{0} \n{1}",
                    FenleLix.Localization.Properties.Resources.SettingsTxt,
                    FenleLix.Localization.Properties.Resources.SettingsTooltip),
                Title = FenleLix.Localization.Properties.Resources.SettingsTxt,
                LargeImageBitmap = Icons32Pixel.Settings,
                IsVisible = true,
                IsEnabled = true
            });
        }

        public static SettingsButtonViewModel Create(MainWindowViewModel parentViewModel,
            IRestartApplicationService restartApplicationService) =>
            ViewModelSource.Create(() => new SettingsButtonViewModel(parentViewModel, restartApplicationService));

        /// <summary>
        /// The analytics call is awaited before anything is built, so the dialog opens only after
        /// it completes. If that call faults, the method ends before the dialog is shown.
        /// </summary>
        private async Task ShowSettings()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Project,
                FenleLix.Localization.Properties.Resources.SettingsTxt);
            var settingsViewModel =
                ViewModelSource.Create(() => new SettingsViewModel(ParentViewModel));
            var fenleLixSettingsViewPresenter = new SettingsViewPresenter(ParentViewModel, settingsViewModel,
                _restartApplicationService);

            fenleLixSettingsViewPresenter.ShowDialog();
        }
    }
}
