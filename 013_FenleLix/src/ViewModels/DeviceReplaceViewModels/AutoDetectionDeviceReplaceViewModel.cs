/*
 * Replaces a device in the open project with a freshly reread copy of it. The new copy is swapped
 * into the parent window's project, its ungrouped device list, its watch list and its selection.
 * Replace rereads the device through the old device's own communication object and checks whether
 * the new device is online. It reads the new device's parameters only when it is online, then
 * removes every trace of the old device. The result is the ungrouped view model of the new device,
 * or null when the reread yields nothing. Any exception along the way reaches the caller as
 * DeviceOfflineException.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using FenleLix.InfrastructureLayer.Adapters;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Configurer.CommonObjects.Exceptions;

namespace FenleLix.ViewModels.DeviceReplaceViewModels
{
    public class AutoDetectionDeviceReplaceViewModel : IDeviceReplaceHelper
    {
        private MainWindowViewModel ParentViewModel { get; }

        /// <summary>
        /// Protected so instances come from Create, which lets DevExpress ViewModelSource build the
        /// POCO view model.
        /// </summary>
        protected AutoDetectionDeviceReplaceViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
        }

        public static AutoDetectionDeviceReplaceViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new AutoDetectionDeviceReplaceViewModel(parentViewModel));
        }

        /// <summary>
        /// Метод для замены устройства.
        /// </summary>
        /// <param name="deviceViewModel">DeviceViewModel заменяемого устойства.</param>
        /// <param name="password">Пароль изделия.</param>
        public async Task<DeviceViewModel> Replace(DeviceViewModel deviceViewModel, string password = "")
        {
            try
            {
                // Marks the old device's view model busy for the whole replacement; nothing in
                // this method clears the flag again.
                deviceViewModel.IsBusy = true;

                // The reread runs with the caller's password and no cancellation token, so it
                // cannot be cancelled from here.
                var newDevice = await deviceViewModel.Device.DeviceCommunication.RereadDevice(password, System.Threading.CancellationToken.None);

                if (newDevice != null)
                {
                    var online = await newDevice.DeviceCommunication.CheckIsOnline();
                    // OnlineTreeMismatch still counts as online but also flags a conflict. Online
                    // gives online true and conflict false; OnlineTreeMismatch gives both true;
                    // any other status gives both false.
                    newDevice.IsDeviceOnline = online == DeviceOnlineStatus.Online || online == DeviceOnlineStatus.OnlineTreeMismatch;
                    newDevice.IsDeviceConflict = online == DeviceOnlineStatus.OnlineTreeMismatch;
                    // The user's chosen name moves over to the new device, since the reread copy
                    // would otherwise lose it.
                    newDevice.UserDeviceName = deviceViewModel.Device.UserDeviceName;
                    
                    if (newDevice.IsDeviceOnline)
                    {
                        // Parameters are read only from an online device, so an offline
                        // replacement enters the project without them.
                        await newDevice.ReadParameters();
                    }
                    
                    // The insert is given the old device as its first argument, so it runs while
                    // the old device is still in the project and is removed just after.
                    ParentViewModel.Model.Project.InsertDevice(deviceViewModel.Device, newDevice);
                    ParentViewModel.Model.Project.RemoveDevice(deviceViewModel.Device);

                    ParentViewModel.DevicesWithoutGroup.Remove(deviceViewModel);
                    ParentViewModel.WatchVm.RemoveDeviceParameters(deviceViewModel.Device);
                    // Selection falls back to the first ungrouped device, or to an empty list when
                    // no ungrouped devices remain.
                    ParentViewModel.SelectedDevices = ParentViewModel.DevicesWithoutGroup.Any()
                        ? new() { ParentViewModel.DevicesWithoutGroup.First() }
                        : new();
                    ParentViewModel.SelectedDevices.First().RaisePropertyChanged(vm => vm.Address);
                    ParentViewModel.SelectedDevices.First().RaisePropertyChanged(vm => vm.AdditionalInfo);

                    // The new device's view model is found by matching device Id; null comes back
                    // if no ungrouped view model has that Id.
                    return ParentViewModel.DevicesWithoutGroup.FirstOrDefault(devViewModel =>
                        devViewModel.Device.Id == newDevice.Id);
                }

                // Reached only when the reread returned null; after the warning the method falls
                // through to return null.
                JalmenexLogging.LogWarnMessage(typeof(AutoDetectionDeviceReplaceViewModel), nameof(Replace), string.Empty,
                    Resources.ReplaceDeviceErrorTxt);
            }
            catch (Exception)
            {
                // Every exception inside the try, including those from the project and list
                // updates, becomes DeviceOfflineException with the old device's address.
                throw new DeviceOfflineException(deviceViewModel.Address);
            }

            return null;
        }
    }
}
