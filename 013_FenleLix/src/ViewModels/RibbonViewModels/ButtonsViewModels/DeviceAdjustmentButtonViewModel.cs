/*
 * Adds a ribbon button that starts device adjustment for one selected device. The command is
 * enabled only while no chart is running and exactly one device is selected that is unlocked, not
 * conflicted, and whose communication offers a calibration service. When run, it reports the
 * click, closes the watch window if one exists, and awaits the parent's adjustment for that
 * device. It then reopens the watch window, even if adjustment throws.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using UIThemes;
using FenleLix.Classes;
using Configurer.CommonObjects.Services;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel]
    public class DeviceAdjustmentButtonViewModel: BaseRibbonButtonViewModel
    {
        private bool CanBeExecuted()
        {
            // The chart check comes first, so a running chart disables the button whatever is
            // selected.
            if (ParentViewModel.IsChartStarted())
            {
                return false;
            }

            // Because the count must be exactly one, the two All checks only ever test a single
            // device. For example, two valid devices selected gives a count of 2, so the method
            // returns false.
            if (SelectedDevices != null && SelectedDevices.Count() == 1 &&
                SelectedDevices.All(dev => !dev.IsLocked && !dev.IsConflicted) &&
                SelectedDevices.All(dev =>
                    dev.Device.DeviceCommunication.GetService<ICalibrationService>() != null))
            {
                return true;
            }

            return false;
        }

        public DeviceAdjustmentButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(ShowDeviceAdjustment, CanBeExecuted),
                Title = Resources.DeviceAdjustmentTitle,
                EnabledTooltip =
                    string.Format("{0} \n{1}", Resources.DeviceAdjustmentTitle, Resources.DeviceAdjustmentTooltip),
                DisabledTooltip = Resources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.Adjust,
                LargeImageBitmap = Icons32Pixel.Adjust,
                IsVisible = true,
                IsEnabled = false
            });
        }

        public static DeviceAdjustmentButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return
                ViewModelSource.Create<DeviceAdjustmentButtonViewModel>(() =>
                    new DeviceAdjustmentButtonViewModel(parentViewModel));
        }

        private async Task ShowDeviceAdjustment()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Functions, Resources.DeviceAdjustmentTitle);

            var device = SelectedDevices.FirstOrDefault();

            // An empty selection at run time ends the command quietly, before the watch window is
            // touched.
            if (device == null)
            {
                return;
            }

            // This records whether a watch window existed before it is closed, so the finally
            // block reopens one only in that case.
            var watchable = ParentViewModel.Watch != null;

            try
            {
                if (watchable)
                {
                    ParentViewModel.Watch.Close();
                }

                await ParentViewModel.Adjustment.StartAdjustment(device.Device.DeviceCommunication);
            }
            finally
            {
                // The finally block runs on both success and failure. An exception from
                // StartAdjustment still propagates after the watch window is shown again.
                if (watchable)
                {
                    ParentViewModel.ShowWatchWindow();
                }
            }
        }
    }
}
