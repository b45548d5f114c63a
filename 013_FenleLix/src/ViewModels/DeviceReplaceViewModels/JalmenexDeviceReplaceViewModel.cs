/*
 * Replaces a device in the parent window's project with one whose configuration is found by a
 * search service, carrying over the old device's communication channel and images. Instances come
 * from the DevExpress ViewModelSource factory and change state shared through MainWindowViewModel:
 * the model's project, the ungrouped device list, the watch view model and the selection. Replace
 * searches, merges the communication, checks online status, reads parameters when online, swaps
 * the device in the project and resets the selection to the first ungrouped device. A missing
 * search result or any exception is logged as a warning and yields null.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Configurer.CommonObjects.CommunicationClasses;
using DevExpress.Mvvm.DataAnnotations;
using FenleLix.Localization.Properties;
using Jalmenex.Common.Tools.Logging;
using FenleLix.InfrastructureLayer.Adapters;
using DevExpress.Mvvm.POCO;

namespace FenleLix.ViewModels.DeviceReplaceViewModels
{

    [POCOViewModel]
    public class JalmenexDeviceReplaceViewModel : IDeviceReplaceHelper
    {
        private readonly ISearchDeviceConfigurationService _searchDeviceConfigurationService;

        private MainWindowViewModel ParentViewModel { get; }

        /// <summary>
        /// Protected so that callers go through Create, which lets ViewModelSource build the
        /// generated POCO subclass.
        /// </summary>
        protected JalmenexDeviceReplaceViewModel(MainWindowViewModel parentViewModel, ISearchDeviceConfigurationService searchDeviceConfigurationService)
        {
            _searchDeviceConfigurationService = searchDeviceConfigurationService;
            ParentViewModel = parentViewModel;
        }

        public static JalmenexDeviceReplaceViewModel Create(MainWindowViewModel parentViewModel, ISearchDeviceConfigurationService searchDeviceConfigurationService)
        {
            return ViewModelSource.Create(() => new JalmenexDeviceReplaceViewModel(parentViewModel, searchDeviceConfigurationService));
        }

        public async Task<DeviceViewModel> Replace(DeviceViewModel deviceViewModel, string password = "")
        {
            try
            {
                deviceViewModel.IsBusy = true;
                // The search is given the old view model and the parent's model.
                var deviceCommunicationData = await _searchDeviceConfigurationService.SearchDeviceConfiguration(deviceViewModel, ParentViewModel.Model);
                var device = deviceCommunicationData.Device;
                var newDeviceCommunication = deviceCommunicationData.DeviceCommunication;
                // Both parts must be present, otherwise control falls through to the warning below
                // and the method returns null.
                if (device != null && newDeviceCommunication != null)
                {
                    string channelName = string.Empty;
                    // When no matching channel is returned, a channel name is looked up instead
                    // and passed on; otherwise channelName stays empty.
                    var newCommunicationChannel = newDeviceCommunication.GetChannel(deviceViewModel.Device.DeviceCommunication);
                    if (newCommunicationChannel == null)
                    {
                        channelName = newDeviceCommunication.GetChannelName(deviceViewModel.Device.DeviceCommunication);
                    }

                    // The old device's online and offline images are kept on the merged
                    // communication.
                    var deviceCommunication = newDeviceCommunication.UpdateCommunication(device.DeviceCommunication, newCommunicationChannel, deviceViewModel.Device.DeviceCommunication.OnlineImage, deviceViewModel.Device.DeviceCommunication.OfflineImage, channelName);
                    device.DeviceCommunication = deviceCommunication;
                    // Swaps the old device name inside the user name, e.g. "Pump Jx12 hall" with
                    // old name "Jx12" and new name "Jx20" becomes "Pump Jx20 hall"; a null user
                    // name stays null.
                    device.UserDeviceName = deviceViewModel.Device.UserDeviceName?.Replace(deviceViewModel.Device.DeviceName, device.DeviceName);

                    var onlineStatus = await device.DeviceCommunication.CheckIsOnline();
                    // OnlineProtected counts as online but also flags a conflict.
                    device.IsDeviceOnline = onlineStatus == DeviceOnlineStatus.Online || onlineStatus == DeviceOnlineStatus.OnlineProtected;
                    device.IsDeviceConflict = onlineStatus == DeviceOnlineStatus.OnlineProtected;

                    // An offline device only raises a notification; the replacement still goes
                    // ahead.
                    if (device.IsDeviceOnline) { await device.ReadParameters(); }
                    else
                    {
                        ParentViewModel.NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationReadParametersErrorTitle, string.Format(Resources.ReadWriteOfflineDeviceError, device.DeviceName), false)).ShowAsync();
                    }

                    // The insert runs first, while the old device, which it is given, is still in
                    // the project.
                    ParentViewModel.Model.Project.InsertDevice(deviceViewModel.Device, device);
                    ParentViewModel.Model.Project.RemoveDevice(deviceViewModel.Device);

                    // The old view model also leaves the ungrouped list and the watch view.
                    ParentViewModel.DevicesWithoutGroup.Remove(deviceViewModel);
                    ParentViewModel.WatchVm.RemoveDeviceParameters(deviceViewModel.Device);
                    ParentViewModel.SelectedDevices = ParentViewModel.DevicesWithoutGroup.Any() ? new System.Collections.ObjectModel.ObservableCollection<DeviceViewModel>
                        { ParentViewModel.DevicesWithoutGroup.First() } : new System.Collections.ObjectModel.ObservableCollection<DeviceViewModel>();
                    // First() throws on an empty selection; that exception is caught and logged
                    // by the catch below and the method returns null.
                    ParentViewModel.SelectedDevices.First().RaisePropertyChanged(vm => vm.Address);
                    ParentViewModel.SelectedDevices.First().RaisePropertyChanged(vm => vm.AdditionalInfo);

                    // Looks up the new device's view model by Id; null if the list holds no such
                    // entry.
                    return ParentViewModel.DevicesWithoutGroup.FirstOrDefault(devViewModel => devViewModel.Device.Id == device.Id);
                }

                JalmenexLogging.LogWarnMessage(typeof(JalmenexDeviceReplaceViewModel), "Replace", "", Resources.ConflictConfigurationNotFoundText);
            }
            catch (Exception ex)
            {
                // Failures from the search, the online check or the parameter read end here with
                // the full exception text.
                JalmenexLogging.LogWarnMessage(typeof(JalmenexDeviceReplaceViewModel), "Replace", "", ex.ToString());
            }

            return null;
        }
    }
}
