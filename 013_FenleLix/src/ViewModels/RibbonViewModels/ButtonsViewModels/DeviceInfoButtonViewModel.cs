/*
 * Builds the ribbon button that shows information about one selected device. The constructor wraps
 * the button model in a DevExpress POCO proxy and binds its AsyncCommand to ShowDeviceInfo, with
 * CanBeExecuted as the enable check. A click first awaits an analytics event, then asks the
 * selected device to display its information.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FenleLix.Classes;
using FenleLix.Localization.Properties;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel]
    public class DeviceInfoButtonViewModel : BaseRibbonButtonViewModel
    {
        #region ctor

        public DeviceInfoButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                IsVisible = true,
                LargeImageBitmap = Icons32Pixel.DeviceInfo,
                SmallImageBitmap = Icons16Pixel.AboutDevice,
                Title = Resources.DeviceInfo,
                EnabledTooltip = Resources.DeviceInfo,
                DisabledTooltip = Resources.SelectDeviceTxt,
                Command = new AsyncCommand(ShowDeviceInfo, CanBeExecuted),
            });
        }

        /// <summary>
        /// Builds the view model through ViewModelSource so DevExpress returns its generated POCO
        /// subclass rather than a plain instance.
        /// </summary>
        public static DeviceInfoButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new DeviceInfoButtonViewModel(parentViewModel));
        }

        #endregion

        #region private methods

        /// <summary>
        /// Check if Device Info button should be enabled
        /// </summary>
        private bool CanBeExecuted()
        {
            // Needs exactly one device: with two selected, Count() is 2 and the button stays
            // disabled.
            if (SelectedDevices == null || SelectedDevices.Count() != 1)
                return false;

            // With a single device, each All reduces to that device's own flag; the last test also
            // needs its communication layer to provide an IInfoService.
            return SelectedDevices.All(dev => !dev.IsOffline)
                && SelectedDevices.All(dev => !dev.IsLocked)
                && SelectedDevices.All(dev => !dev.IsConflicted)
                && SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<Configurer.CommonObjects.Services.IInfoService>() != null);
        }

        private async Task ShowDeviceInfo()
        {
            // The analytics call is awaited first, so device information opens only after it
            // completes.
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Info, Resources.DeviceInfo);
            // First relies on the enable check having allowed exactly one selected device.
            await SelectedDevices.First().ShowDeviceInfo();
        }

        #endregion
    }
}
