/*
 * Adds the operative parameters of every selected device to the watch view model and then opens
 * the watch window. The button is enabled only when no chart is running and the selection is
 * non-empty with every device online, unlocked, unconflicted and exposing an IReadWriteService.
 */
using UIThemes;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.ConfigurationClasses;
using FenleLix.Classes;
using Configurer.CommonObjects.Services;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel]
    public class WatchWindowDeviceButtonViewModel : BaseRibbonButtonViewModel
    {
        public WatchWindowDeviceButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            // Starts disabled; DisabledTooltip asks the user to select a device, while the enabled
            // tooltip combines the title and its explanation.
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(AddAllOperativeToWatch, CanBeExecuted),
                Title = Resources.WatchOperativeParameters,
                EnabledTooltip = $"{Resources.WatchOperativeParameters} \n{Resources.WatchOperativeParametersTooltip}",
                DisabledTooltip = Resources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.AddToMonitoring,
                IsVisible = true,
                IsEnabled = false
            });
        }

        public static WatchWindowDeviceButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new WatchWindowDeviceButtonViewModel(parentViewModel));
        }

        private bool CanBeExecuted()
        {
            // A running chart disables the button whatever the selection is.
            if (ParentViewModel.IsChartStarted())
                return false;

            // An empty or null selection disables the button before the per-device checks run.
            return SelectedDevices != null
                && SelectedDevices.Any()
                && SelectedDevices.All(dev => dev.IsOffline == false)
                && SelectedDevices.All(dev => dev.IsLocked == false)
                && SelectedDevices.All(dev => dev.IsConflicted == false)
                && SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<IReadWriteService>() != null);
        }

        private async Task AddAllOperativeToWatch()
        {
            // Analytics are recorded before the parameters are collected.
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Parameters, Resources.WatchOperativeParameters);
            foreach (var device in SelectedDevices)
            {
                // Only operative parameters that have communication parameters are watched; the
                // list is materialized so it can be checked for emptiness and handed over.
                var operativeParameters = device.Device.AllDeviceParameters
                        .Where(par => par.IsOperative && par.CommunicationParameters != null)
                        .ToList();

                // A device with no such parameters is skipped; later devices are still processed.
                if (!operativeParameters.Any()) continue;

                // Parameters are added per device, together with the device they belong to.
                ParentViewModel.WatchVm.AddParameters(operativeParameters, device.Device);
            }

            // Reached after every selected device has been processed.
            ParentViewModel.ShowWatchWindow();
        }
    }
}
