/*
 * Supplies the main window's update-software menu button, which is always visible and enabled.
 * Pressing the button runs StartUpdateAsync through an async command. That method first sends an
 * analytics event for the Project button group. It then starts the updater only when the
 * project-changes check returns true.
 */
using System.Threading.Tasks;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using FenleLix.Classes;
using UIThemes;

namespace FenleLix.ViewModels.SystemButtonsViewModels
{
    [POCOViewModel]
    public class UpdateApplicationButtonViewModel : BaseSystemButtonViewModel
    {
        #region Fields

        private readonly FenleLix.InfrastructureLayer.Adapters.ICheckProjectForChangesService
            _checkProjectForChangesService;

        private readonly UpdaterViewModel _updaterViewModel;

        #endregion

        #region Constructors

        /// <summary>
        /// Protected so that callers go through Create, which builds the instance with
        /// ViewModelSource.
        /// </summary>
        protected UpdateApplicationButtonViewModel(MainWindowViewModel parentViewModel, 
                                                    FenleLix.InfrastructureLayer.Adapters.ICheckProjectForChangesService checkProjectForChangesService,
                                                    UpdaterViewModel updaterViewModel)
        {
            // The two services throw ArgumentNullException when missing, but parentViewModel is
            // stored without a check.
            _checkProjectForChangesService = checkProjectForChangesService ??
                                             throw new System.ArgumentNullException(nameof(checkProjectForChangesService));
            _updaterViewModel =
                updaterViewModel ?? throw new System.ArgumentNullException(nameof(updaterViewModel));
            ParentViewModel = parentViewModel;
            // The command wraps StartUpdateAsync, so a click awaits the analytics call, the check
            // and the updater in that order.
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                EnabledTooltip = Resources.UpdateSoftwareTitle,

                Title = Resources.UpdateSoftwareTitle,

                Command = new DevExpress.Mvvm.AsyncCommand(StartUpdateAsync),

                SmallImageBitmap = UIThemes.Icons16Pixel.ApplicationUpdate,

                LargeImageBitmap = UIThemes.Icons32Pixel.ApplicationUpdate,

                IsVisible = true,

                IsEnabled = true
            });
        }

        #endregion

        public static UpdateApplicationButtonViewModel Create(MainWindowViewModel parentViewModel,
                                                                FenleLix.InfrastructureLayer.Adapters.ICheckProjectForChangesService checkProjectForChangesService,
                                                                UpdaterViewModel updaterViewModel)
        {
            return ViewModelSource.Create(() => new UpdateApplicationButtonViewModel(
                parentViewModel, 
                checkProjectForChangesService,
                updaterViewModel));
        }

        private async Task StartUpdateAsync()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Project, Resources.UpdateSoftwareTitle);
            // When the check returns false, the analytics event has already been sent but the
            // updater is not started.
            if (await _checkProjectForChangesService.CheckProjectForChangesAsync())
            {
                await _updaterViewModel.StartUpdater();
            }
        }
    }
}
