/*
 * Holds the grid of devices found by a search and runs a password popup for devices whose statuses
 * ask for authentication. New devices replace any grid entry with an equal DeviceCommunication,
 * and also go through the replace path when the parent's project already holds an equal, online
 * device. Selecting such a device opens the popup. OK rereads the device with DevicePassword and
 * passes the result to the parent's AddDevice, and Cancel closes the popup and clears the
 * selection. The parent's IsProgressRingActive flag is shared state that serves as the busy guard
 * during a reread.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.CodeView;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;

namespace FenleLix.ViewModels.AddDevicesViewModels
{
    /// <summary>
    /// Grid view model.
    /// </summary>
    [POCOViewModel]
    public class DeviceGridViewModel
    {
        private readonly AddDeviceMainViewModel _parentVm;

        /// <summary>
        /// Notification service.
        /// </summary>
        public INotificationService NotificationService => _parentVm.ParentViewModel.GetService<INotificationService>();

        public ObservableCollection<SelectableDeviceViewModel> FoundedDevices { get; set; }

        /// <summary>
        /// Selected device.
        /// </summary>
        public virtual SelectableDeviceViewModel SelectedDevice { get; set; }

        public ICommand DataGridSelectionChangedCommand { get; }

        /// <summary>
        /// Adds device.
        /// </summary>
        /// <param name="device">Device <see cref="Device"/>.</param>
        public void AddDevice(SelectableDeviceViewModel device)
        {
            // True only when the project holds a device equal to the new one that is also online.
            var projDevice = _parentVm.Project.Devices.Any(prjDevice => prjDevice.Equals(device.Device) && prjDevice.IsDeviceOnline);
            if (FoundedDevices.Any(deviceVm => deviceVm.Device.DeviceCommunication.Equals(device.Device.DeviceCommunication)) || projDevice)
            {
                // When no grid entry matches, MergeDevices removes nothing and just appends the
                // device.
                MergeDevices(device);
                return;
            }

            FoundedDevices.Add(device);
        }

        /// <summary>
        /// Adds devices.
        /// </summary>
        /// <param name="devices">Devices <see cref="Device"/>.</param>
        public void AddDevices(IEnumerable<SelectableDeviceViewModel> devices)
        {
            // Unlike AddDevice, this path does no matching, so entries with equal communications
            // can end up in the grid side by side.
            FoundedDevices.AddRange(devices);
        }

        /// <summary>
        /// Initializes a new instance of <see cref="DeviceGridViewModel"/> class.
        /// </summary>
        /// <param name="parentVm">Parent view model.</param>
        public DeviceGridViewModel(AddDeviceMainViewModel parentVm)
        {
            _parentVm = parentVm;
            FoundedDevices = new ObservableCollection<SelectableDeviceViewModel>();

            // The grid's selection-change binding lands here, and this is the only place the popup
            // gets opened.
            DataGridSelectionChangedCommand = new DelegateCommand(DataGridSelectionChanged);

            PopupOkCommand = new AsyncCommand(async () => await ReloadCryptedDevices());
            // Cancel only hides the popup and clears the selection; DevicePassword keeps whatever
            // was typed.
            PopupCancelCommand = new DelegateCommand(() =>
            {
                IsPasswordPopupOpen = false;
                SelectedDevice = null;
            });
        }

        /// <summary>
        /// Data grid selection changed.
        /// </summary>
        private void DataGridSelectionChanged()
        {
            // SelectedDevice is null after Cancel or OK, so clearing the selection never reopens
            // the popup.
            if (SelectedDevice != null && SelectedDevice.Device.Statuses.Any(st => st.ErrorLevel == ErrorLevel.AuthenticationRequired))
            {
                IsPasswordPopupOpen = true;
            }
        }

        /// <summary>
        /// Merge devices.
        /// </summary>
        /// <param name="device">Device.</param>
        private void MergeDevices(SelectableDeviceViewModel device)
        {
            // Only the first match is removed, and the replacement goes to the end of the grid,
            // not into the old slot.
            FoundedDevices.Remove(FoundedDevices.FirstOrDefault(dev => dev.Device.DeviceCommunication.Equals(device.Device.DeviceCommunication)));
            FoundedDevices.Add(device);
        }

        #region Password window

        /// <summary>
        /// Is popup window with interform password opened.
        /// </summary>
        public virtual bool IsPasswordPopupOpen { get; set; }

        /// <summary>
        /// Была ли кодовая команда отправлена на все приборы.
        /// </summary>
        public bool IsReloadAllCryptedDevices { get; set; }

        /// <summary>
        /// Runs from PopupOkCommand and takes the selected device as its target.
        /// </summary>
        private async Task ReloadCryptedDevices()
        {
            // A second OK while the ring is on does nothing, so only one reread runs at a time.
            if (_parentVm.IsProgressRingActive) return;
            _parentVm.IsProgressRingActive = true;
            try
            {
                // The device is captured before SelectedDevice is cleared two lines below. If
                // nothing is selected, the exception here is logged by the outer catch.
                var deviceToReload = SelectedDevice.Device;
                IsPasswordPopupOpen = false;
                SelectedDevice = null;
                try
                {
                    // перечитываем прибор
                    var device = await deviceToReload.DeviceCommunication.RereadDevice(DevicePassword, CancellationToken.None);
                    // The reread result is added even when the password failed, so the grid shows
                    // the new statuses.
                    _parentVm.AddDevice(device);

                    // проверяем статусы прибора. если он содержит ошибку доступа, то пароль был не верен.
                    if (device.Statuses.Any(st => st.ErrorLevel == ErrorLevel.AuthenticationRequired))
                    {
                        NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.DeviceAdding, Resources.IncorrectPasswordInputTxt, false)).ShowAsync();
                        // The log entry carries every found device's address joined with no
                        // separator, not only the reread device's.
                        JalmenexLogging.LogInfoMessage(typeof(DevicesSelectionViewModel), nameof(ReloadCryptedDevices), string.Concat(FoundedDevices.Select(dev => dev.Address)), Resources.PasswordApplyingError, "");
                    }
                } catch (DeviceOfflineException)
                {
                    var device = new Device(null, deviceToReload.DeviceCommunication, deviceToReload.DeviceName, new List<AdditionalStatus> { new AdditionalStatus(ErrorLevel.NoError, string.Format(Resources.ScanReloadDeviceWithPasswordErrorTxt, deviceToReload.DeviceName)) }, null);
                    _parentVm.AddDevice(device);
                    // The parent's ErrorText setter splits the text on '|' and shows a
                    // notification.
                    _parentVm.ErrorText = Resources.PasswordErrorTxt;
                }
            }
            catch (System.Exception ex)
            {
                // Any other failure is only logged; the user gets no notification.
                JalmenexLogging.LogErrorException(typeof(DevicesSelectionViewModel), nameof(ReloadCryptedDevices), string.Concat(FoundedDevices.Select(dev => dev.Address)), ex, "");
            }
            finally
            {
                // Always clears the ring, even after a failure, so the next OK is not blocked.
                _parentVm.IsProgressRingActive = false;
            }
        }

        /// <summary>
        /// Last input password was incorrect.
        /// </summary>
        public virtual bool IsLastPasswordIncorrect { get; set; }

        /// <summary>
        /// Password.
        /// </summary>
        public string DevicePassword { get; set; }

        /// <summary>
        /// Command Ok for popup window with password.
        /// </summary>
        public ICommand PopupOkCommand { get; set; }

        /// <summary>
        /// Command cancel for popup window with password.
        /// </summary>
        public ICommand PopupCancelCommand { get; set; }

        #endregion
    }
}
