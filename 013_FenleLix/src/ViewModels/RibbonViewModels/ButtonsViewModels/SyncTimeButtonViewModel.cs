/*
 * Supplies the ribbon button that opens a time-synchronisation dialog for the selected devices.
 * The constructor wires an AsyncCommand to CanBeExecuted and SyncTimeCommandAsync. CanBeExecuted
 * enables the button only for a usable selection. SyncTimeCommandAsync rechecks each device, stops
 * if any is conflicted, and otherwise hands the devices' time services to a TimeSyncViewModel and
 * shows its view modally.
 */
using System;
using System.Linq;
using FenleLix.Localization.Properties;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm.DataAnnotations;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using FenleLix.Classes;
using Configurer.CommonObjects;
using FenleLix.AdditionalControls.TimeSync;
using Configurer.CommonObjects.Services;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel]
    public class SyncTimeButtonViewModel : BaseRibbonButtonViewModel
    {
        /// <summary>
        /// The button starts disabled; the AsyncCommand's CanBeExecuted predicate is what enables
        /// it.
        /// </summary>
        public SyncTimeButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;

            Button = ViewModelSource.Create<MenuButtonViewModel>(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(SyncTimeCommandAsync, CanBeExecuted),
                Title = Resources.TimeSettingsTxt,
                EnabledTooltip = String.Format("{0} \n{1}", Resources.TimeSettingsTxt, Resources.TimeSettingsTooltip),
                DisabledTooltip = Resources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.Clock,
                LargeImageBitmap = Icons32Pixel.Clock,
                IsVisible = true,
                IsEnabled = false
            });
        }

        public static SyncTimeButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new SyncTimeButtonViewModel(parentViewModel));
        }

        /// <summary>
        /// Requires no running chart and a non-empty selection in which every device is online,
        /// unlocked, not conflicted and exposes an ITimeService; any failing check returns false.
        /// </summary>
        private bool CanBeExecuted()
        {
            if (ParentViewModel.IsChartStarted())
                return false;
            if (SelectedDevices != null && SelectedDevices.Any())
            {
                if (SelectedDevices.All(dev => !dev.IsOffline))
                {
                    if (SelectedDevices.All(dev => !dev.IsLocked))
                    {
                        if (SelectedDevices.All(dev => !dev.IsConflicted))
                        {
                            return SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<ITimeService>() != null);
                        }
                    }
                }
            }

            return false;
        }

        private async Task SyncTimeCommandAsync()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Functions, Resources.TimeSettingsTxt);
            // Conflicted or locked devices are skipped; each remaining device is awaited in turn,
            // so checks run one after another.
            foreach (var d in SelectedDevices.Where(d => !d.IsConflicted && !d.IsLocked))
            {
                await d.CheckIsOnline();
                // CheckIsOnline can leave a device conflicted, so the flag is read again after the
                // await.
                if (d.IsConflicted)
                    ParentViewModel.NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.TimeNotificationFailReadTitle, String.Format(Resources.NotificationConflictMessageExt, d.Name + " " + d.AdditionalInfo), false)).ShowAsync();
            }

            // One conflicted device cancels the whole sync; the parent refreshes the selection
            // instead.
            if (SelectedDevices.Any(d => d.IsConflicted))
            {
                ParentViewModel.UpdateSelectedDevices();
                return;
            }
                

            var view = new TimeSyncView();

            // ToLookup permits duplicate keys: two devices both keyed "Meter A" with the same
            // additional info fall into one group holding both time services.
            var devs = SelectedDevices.Where(dev => dev.Device.DeviceCommunication.GetService<ITimeService>() != null).ToLookup(dev => dev.Device.DeviceName + " " + dev.Device.DeviceCommunication.AdditionalInfo, dev => dev.Device.DeviceCommunication.GetService<ITimeService>());

            // The first selected device supplies the primary time service, display name and
            // address passed to the dialog.
            var timeService = SelectedDevices.First().Device.DeviceCommunication.GetService<ITimeService>();
            
            var viewModel = new TimeSyncViewModel(devs, timeService, view, (SelectedDevices.First().Device.DeviceName + " " + SelectedDevices.First().Device.DeviceCommunication.AdditionalInfo), SelectedDevices.First().Device.DeviceCommunication.Address);

            // ShowDialog blocks until the window closes, so the command stays running until then.
            view.ShowDialog();
        }

        
    }
}
