/*
 * Edits the custom name of a device in a dialog. The name is stored on DeviceViewModel.UserName as
 * "custom (Name)". When the dialog opens, the custom part is split off that stored string for
 * editing. On saving, SetDeviceUserName rebuilds the combined name, publishes a refresh message
 * with the old and current labels, and pushes the device to the graphics utility service if it is
 * connected. It then closes the dialog.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using Jalmenex.GraphicsUtility.Models;
using Jalmenex.GraphicsUtility.Services;
using WatchCommonAccessLibrary.Messages;

namespace FenleLix.ViewModels
{
    [POCOViewModel]
    public class DeviceUserNameViewModel : ViewModelBase
    {
        /// <summary>
        /// May be null; in that case only the refresh message is sent on save.
        /// </summary>
        IGraphicsUtilityCommunicationService _graphicsUtilityCommunicationService = null;

        private DeviceViewModel Device { get; }
        public string DeviceUserName { get; set; }
        public string OldDeviceUserName { get; set; }
        
        protected DeviceUserNameViewModel(DeviceViewModel device, IGraphicsUtilityCommunicationService graphicsUtilityCommunicationService)
        {
            this.Device = device;

            this.OldDeviceUserName = string.IsNullOrEmpty(Device.Device.UserDeviceName) ? Device.Device.DeviceName : Device.Device.UserDeviceName;
            // Removes the suffix " (" + Name + ")", which is Name.Length + 3 characters. For
            // example, with Name "Hub" and UserName "Kitchen (Hub)", 13 − 6 = 7 characters are
            // kept, giving "Kitchen".
            this.DeviceUserName = Device.UserName == Device.Name ? Device.Name : Device.UserName.Substring(0, Device.UserName.Length - (Device.Name.Length + 3));

            _graphicsUtilityCommunicationService = graphicsUtilityCommunicationService;
        }

        public static DeviceUserNameViewModel Create(DeviceViewModel device, IGraphicsUtilityCommunicationService graphicsUtilityCommunicationService)
        {
            // The constructor is protected, so instances are built here through ViewModelSource.
            return ViewModelSource.Create(() => new DeviceUserNameViewModel(device, graphicsUtilityCommunicationService));
        }

        public void SetDeviceUserName()
        {
            // Leaving the field empty, or typing the plain device name, stores just Name. Any
            // other text, such as "Kitchen", becomes "Kitchen (Hub)".
            if (DeviceUserName == string.Empty || DeviceUserName == Device.Name)
            {
                Device.UserName = Device.Name;
            }
            else if (DeviceUserName != Device.Name)
            {
                Device.UserName = DeviceUserName + " (" + Device.Name + ")";
            }
            // Notifications are sent before the dialog is closed.
            OnUserDeviceChanged();

            // Force close the view
            var service = this.GetService<ICurrentDialogService>();
            service.Close();
        }

        private void OnUserDeviceChanged() {
            string oldName = string.IsNullOrEmpty(Device.Device.UserDeviceName) ? Device.Device.DeviceName : Device.Device.UserDeviceName;
            // Uses AdditionalInfo when it is not blank; otherwise it uses the localized address
            // label followed by the address.
            string addrInfo = string.IsNullOrWhiteSpace(Device.Device.DeviceCommunication.AdditionalInfo) ?
                  Resources.AddressTxt + ": " + Device.Device.DeviceCommunication.Address : Device.Device.DeviceCommunication.AdditionalInfo;
            // Pairs the label captured when the dialog opened with the label recomputed from
            // Device.Device now, and appends the same address text to both.
            Messenger.Default.Send(new RefreshWatchableSourceMessage(OldDeviceUserName + " " + addrInfo, oldName + " " + addrInfo));

            if (_graphicsUtilityCommunicationService == null)
                return;

            // The update is sent only when the service is started, enabled and connected; if any
            // check fails, it is silently skipped.
            if (!_graphicsUtilityCommunicationService.IsStarted() || !_graphicsUtilityCommunicationService.IsEnabled() || !_graphicsUtilityCommunicationService.IsConnected())
            {
                return;
            }

            var message = new UpdateDeviceModel(Device.Device);
            _graphicsUtilityCommunicationService.SendMessage(message);
        }

    }
}
