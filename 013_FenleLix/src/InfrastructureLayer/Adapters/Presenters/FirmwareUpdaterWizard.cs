using DevExpress.Mvvm;
using FenleLix.Localization.Properties;
using FenleLix.ViewModels;
using FenleLix.ViewModels.UpdateFirmwareViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.Services.FirmwareServices;
using FenleLix.ApplicationLayer.FirmwareUpdateData;

namespace FenleLix.InfrastructureLayer.Adapters.Presenters
{
    /// <summary>
    /// Менеджер мастера прошивки
    /// </summary>
    public class FirmwareUpdaterWizard
    {
        /// <summary>
        /// Every step replaces this view model's content control, so only one step is shown at a
        /// time.
        /// </summary>
        private readonly FirmwareUpdaterViewModel _firmwareUpdaterViewModel;
        private readonly IFirmwareUpdateContentFactory _firmwareUpdateContentFactory;

        /// <summary>
        /// <see cref="FirmwareUpdaterWizard"/>
        /// </summary>
        /// <param name="firmwareUpdaterViewModel"><see cref="FirmwareUpdaterViewModel"/></param>
        /// <param name="firmwareUpdateContentFactory"><see cref="IFirmwareUpdateContentFactory"/></param>
        public FirmwareUpdaterWizard(FirmwareUpdaterViewModel firmwareUpdaterViewModel, IFirmwareUpdateContentFactory firmwareUpdateContentFactory)
        {
            if (firmwareUpdaterViewModel == null) throw new ArgumentNullException(nameof(firmwareUpdaterViewModel));
            if (firmwareUpdateContentFactory == null) throw new ArgumentNullException(nameof(firmwareUpdateContentFactory));

            _firmwareUpdaterViewModel = firmwareUpdaterViewModel;
            _firmwareUpdateContentFactory = firmwareUpdateContentFactory;
        }

        /// <summary>
        /// Перейти к выбору внутренней прошивки
        /// </summary>
        /// <param name="content">Содержимое пакета прошивок</param>
        /// <param name="devices">Список устройств</param>
        public void MoveToFirmwareContentSelectionStep(IFirmwareContentUpdate content, IReadOnlyList<DeviceViewModel> devices)
        {
            // Each Move method passes this wizard to the factory so that the created step can call
            // the next step.
            _firmwareUpdaterViewModel.FirmwareUpdateContentControl =
                _firmwareUpdateContentFactory.CreateFirmwareContentSelectionControl(
                    this, _firmwareUpdaterViewModel, content, devices);
        }

        /// <summary>
        /// Перейти к выбору устройств
        /// </summary>
        /// <param name="devices">Список устройств</param>
        /// <param name="firmwareUpdateData">Данные обновления прошивки</param>
        public void MoveToFirmwareDevicesSelectionStep(IReadOnlyList<DeviceViewModel> devices, IFirmwareUpdateData firmwareUpdateData)
        {
            _firmwareUpdaterViewModel.FirmwareUpdateContentControl = _firmwareUpdateContentFactory.CreateFirmwareDevicesSelectionControl(
                this, _firmwareUpdaterViewModel, devices, firmwareUpdateData);
        }

        /// <summary>
        /// Перейти к обновлению до последней версии прошивки
        /// </summary>
        /// <param name="device">Устройство</param>
        public void MoveToFirmwareHighestVersionStep(DeviceViewModel device)
        {
            _firmwareUpdaterViewModel.FirmwareUpdateContentControl = _firmwareUpdateContentFactory.CreateFirmwareHighestVersionControl(
                this, _firmwareUpdaterViewModel, device);
        }

        /// <summary>
        /// Перейти к выбору прошивки
        /// </summary>
        /// <param name="devices">Список устройств</param>
        public async Task MoveToFirmwareSelectionStep(IReadOnlyList<DeviceViewModel> devices)
        {
            _firmwareUpdaterViewModel.FirmwareUpdateContentControl =
                await _firmwareUpdateContentFactory.CreateFirmwareSelectionControl(this, _firmwareUpdaterViewModel, devices);
        }

        /// <summary>
        /// Перейти к процессу обновления прошивки устройства (и возможному решению конфликта)
        /// </summary>
        /// <param name="devices">Список устройств</param>
        /// <param name="firmwareUpdateData">Данные обновления прошивки</param>
        public void MoveToFirmwareDevicesProgressStep(IReadOnlyList<DeviceViewModel> devices, IFirmwareUpdateData firmwareUpdateData)
        {
            _firmwareUpdaterViewModel.FirmwareUpdateContentControl = _firmwareUpdateContentFactory.CreateFirmwareDevicesProgressControl(
                this, _firmwareUpdaterViewModel, devices, firmwareUpdateData);
        }

        /// <summary>
        /// Перейти к шагу решения конфликта для устройства с низкой версией прошивки
        /// </summary>
        /// <param name="devicesToUpdate">Список устройств</param>
        public async Task MoveToConflictResolutionStep(IReadOnlyList<DeviceViewModel> devicesToUpdate)
        {
            // Conflict resolution runs only for a single device. With more than one device the
            // call does nothing.
            if (IsMultiDeviceUpdate(devicesToUpdate))
                return;
            else
                await InitializeForSingleDevice(devicesToUpdate);
        }

        /// <summary>
        /// Инициализация шага "Решение конфликта прошивок" на случай, если в пакете модификация "БАЗОВАЯ" или не выбраны
        /// устройства для одновременного обновления
        /// </summary>
        /// <param name="deviceViewModels">Перечень устройств</param>
        private async Task InitializeForSingleDevice(IEnumerable<DeviceViewModel> deviceViewModels)
        {
            // An empty list leaves the current step unchanged.
            var deviceViewModel = deviceViewModels.FirstOrDefault();
            if (deviceViewModel == null)
                return;

            // The device selection step is shown with blank update data before the device info is
            // read. This lets the UI switch at once while the asynchronous query runs.
            _firmwareUpdaterViewModel.FirmwareUpdateContentControl = _firmwareUpdateContentFactory.CreateFirmwareDevicesSelectionControl(this,
                _firmwareUpdaterViewModel, new[] { deviceViewModel }, new FirmwareBlankData());

            var contentService = deviceViewModel.Device.DeviceCommunication.GetService<IFirmwareUpdateService>().ContentFirmwareUpdate;
            // Devices without a content firmware service stay on device selection and have no
            // firmware preselected.
            if (contentService != null)
            {
                // Reads the device info so the content service can pick the firmware that matches
                // this device.
                var deviceInfoData = await deviceViewModel.Device.DeviceCommunication.GetService<IFirmwareAutoUpdateService>().GetDeviceInfo(deviceViewModel.Device);

                contentService.SelectFirmwareToUpdate(deviceInfoData);
            }
        }

        /// <summary>
        /// Проверка пакета на наличие несколькиих устройств в пакете
        /// </summary>
        /// <param name="deviceViewModels">Перечень устройств</param>
        internal static bool IsMultiDeviceUpdate(IEnumerable<DeviceViewModel> deviceViewModels) => deviceViewModels.Count() > 1;
    }
}
