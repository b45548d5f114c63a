/*
 * Lets the user pick which discovered devices to add to the project, then adds them. Discovered
 * devices are wrapped in selectable view models held by a child grid view model. Three commands
 * select, deselect or commit the selection, and each is enabled only when the grid's state allows
 * it. Committing clears the devices' statuses, marks devices already in the project as online,
 * runs analytics on new MX-communication devices, adds the new ones to the parent's project and
 * closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Classes;

namespace FenleLix.ViewModels.AddDevicesViewModels
{
    [POCOViewModel]
    public class DevicesSelectionViewModel : ISupportParentViewModel, ICanAddDevices
    {
        private readonly AddDeviceMainViewModel _parentVm;
        public object ParentViewModel { get; set; }

        public DeviceGridViewModel GridViewModel { get; }

        public ICommand SelectAllDevicesCommand { get; }
        public ICommand DeselectAllDevicesCommand { get; }
        public ICommand AddDevicesCommand { get; }

        public void AddDevice(Device device) => GridViewModel.AddDevice(CreateDeviceVm(device));
        public void AddDevices(IEnumerable<Device> devices) => GridViewModel.AddDevices(devices.Select(CreateDeviceVm));

        #region Methods

        public DevicesSelectionViewModel(AddDeviceMainViewModel parentVm)
        {
            _parentVm = parentVm;
            ParentViewModel = parentVm;

            GridViewModel = ViewModelSource.Create(() => new DeviceGridViewModel(parentVm));

            // Select-all is enabled only while some selectable device is still unselected;
            // deselect-all and add need at least one selected device.
            SelectAllDevicesCommand = new DelegateCommand(SelectAllDevices, () => GridViewModel.FoundedDevices.Any(dev => !dev.IsSelected && dev.IsSelectable));
            DeselectAllDevicesCommand = new DelegateCommand(DeselectAllDevices, () =>GridViewModel.FoundedDevices.Any(dev => dev.IsSelected));
            AddDevicesCommand = new AsyncCommand(AddDevicesToProject, () => GridViewModel.FoundedDevices.Any(dev => dev.IsSelected));
        }
        
        private SelectableDeviceViewModel CreateDeviceVm(Device device)
        {
            return ViewModelSource.Create(() => new SelectableDeviceViewModel(device));
        }

        private void DeselectAllDevices()
        {
            foreach (var deviceViewModel in GridViewModel.FoundedDevices) 
                deviceViewModel.IsSelected = false;
        }

        private void SelectAllDevices()
        {
            // Devices whose IsSelectable is false stay as they are, which matches the select-all
            // enable condition.
            foreach (var deviceViewModel in GridViewModel.FoundedDevices.Where(d => d.IsSelectable))
                deviceViewModel.IsSelected = true;
        }

        private async Task AddDevicesToProject()
        {
            try
            {
                Mouse.SetCursor(Cursors.Wait);

                var devicesToAdd = GridViewModel.FoundedDevices.Where(deviceViewModel => deviceViewModel.IsSelected)
                    .Select(deviceViewModel => deviceViewModel.Device).ToList();

                foreach (var deviceToAdd in devicesToAdd)
                {
                    deviceToAdd.Statuses.Clear();
                }

                // Intersect and Except compare by Device's own equality, so a selected device the
                // project already holds is only marked online and is not added again.
                foreach (var placedDevice in _parentVm.Project.Devices.Intersect(devicesToAdd))
                {
                    placedDevice.IsDeviceOnline = true;
                }

                var devicesToAnalytics = devicesToAdd.Except(_parentVm.Project.Devices)
                    .Where(device => device.DeviceCommunication is MxDeviceCommunication)
                    .ToList();

                var analyticsProcessor = new DeviceAnalyticsProcessor();

                // Analytics is awaited before the add, so new devices enter the project after
                // processing; an exception here skips both the add and the window close, while
                // finally still restores the cursor.
                await analyticsProcessor.ProcessAnalyticsForDevicesAsync(devicesToAnalytics);

                _parentVm.Project.AddDevices(devicesToAdd.Except(_parentVm.Project.Devices).ToList());

                // Closes the window through the current-window service reached from the parent
                // view model.
                ParentViewModel.GetService<ICurrentWindowService>().Close();
            }
            finally
            {
                Mouse.SetCursor(Cursors.Arrow);
            }
        }

        #endregion
    }
}
