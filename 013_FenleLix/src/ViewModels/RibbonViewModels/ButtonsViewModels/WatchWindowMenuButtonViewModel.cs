/*
 * Backs the ribbon button that opens the watch window. The constructor builds a POCO
 * MenuButtonViewModel whose AsyncCommand pairs ShowWatchWindow with the CanBeExecuted guard, and
 * the button starts visible but disabled. Create wraps construction in ViewModelSource so the
 * DevExpress runtime proxy is produced. ParentViewModel is assigned before the button is built
 * because both the guard and the action call into it.
 */
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using FenleLix.Classes;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel]
    public class WatchWindowMenuButtonViewModel : BaseRibbonButtonViewModel
    {
        public WatchWindowMenuButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(ShowWatchWindow, CanBeExecuted),
                Title = Resources.WatchWindowTitle,
                EnabledTooltip = string.Format("{0} \n{1}", Resources.WatchWindowTitle, Resources.WatchWindowCommandTooltip),
                DisabledTooltip = Resources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.Monitoring,
                LargeImageBitmap =Icons32Pixel.Monitoring,
                IsVisible = true,
                IsEnabled = false
            });
        }

        public static WatchWindowMenuButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new WatchWindowMenuButtonViewModel(parentViewModel));
        }

        /// <summary>
        /// Returns true only when no chart is running and every selected device is online,
        /// unlocked, unconflicted and supplies an IReadWriteService; for example, three selected
        /// devices with one of them locked give false.
        /// </summary>
        private bool CanBeExecuted()
        {
            if (ParentViewModel.IsChartStarted())
            {
                return false;
            }

            // The emptiness check matters because All is true on an empty sequence, so without it
            // an empty selection would pass every later test.
            if (SelectedDevices == null || !SelectedDevices.Any())
            {
                return false;
            }

            if(!SelectedDevices.All(dev => !dev.IsOffline))
            {
                return false;
            }

            if (!SelectedDevices.All(dev => !dev.IsLocked))
            {
                return false;
            }

            if (!SelectedDevices.All(dev => !dev.IsConflicted))
            {
                return false;
            }

            return SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<IReadWriteService>() is not null);
        }

        private async Task ShowWatchWindow()
        {
            // The watch window opens only after the analytics call has completed.
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Parameters,Resources.WatchWindowTitle);
            ParentViewModel.ShowWatchWindow();
        }
    }
}
