/*
 * Builds the view models for the steps of the firmware update wizard. Every method receives the
 * FirmwareUpdaterWizard and the parent FirmwareUpdaterViewModel, plus data for its step. Content
 * selection gets the content and a device list, and device selection and progress both get the
 * devices to update and the update data. The highest-version step gets a single device, and
 * firmware selection gets a device list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Configurer.CommonObjects.Services.FirmwareServices;
using FenleLix.ApplicationLayer.FirmwareUpdateData;
using FenleLix.InfrastructureLayer.Adapters.Presenters;
using FenleLix.ViewModels;
using FenleLix.ViewModels.UpdateFirmwareViewModels;

namespace FenleLix.InfrastructureLayer.Adapters
{
    public interface IFirmwareUpdateContentFactory
    {
        FirmwareContentSelectionViewModel CreateFirmwareContentSelectionControl(
            FirmwareUpdaterWizard firmwareUpdaterWizard,
            FirmwareUpdaterViewModel parentViewModel,
            IFirmwareContentUpdate content,
            IReadOnlyList<DeviceViewModel> devices);

        FirmwareDevicesSelectionViewModel CreateFirmwareDevicesSelectionControl(
            FirmwareUpdaterWizard firmwareUpdaterWizard,
            FirmwareUpdaterViewModel parentViewModel,
            IReadOnlyList<DeviceViewModel> devicesToUpdate,
            IFirmwareUpdateData firmwareUpdateData);

        FirmwareHighestVersionViewModel CreateFirmwareHighestVersionControl(
            FirmwareUpdaterWizard firmwareUpdaterWizard,
            FirmwareUpdaterViewModel parentViewModel,
            DeviceViewModel device);

        /// <summary>
        /// The only creator that returns a Task, so callers must await it before they can use the
        /// firmware selection step.
        /// </summary>
        Task<FirmwareSelectionViewModel> CreateFirmwareSelectionControl(FirmwareUpdaterWizard firmwareUpdaterWizard,
            FirmwareUpdaterViewModel parentViewModel,
            IReadOnlyList<DeviceViewModel> devices);

        FirmwareDevicesProgressViewModel CreateFirmwareDevicesProgressControl(
            FirmwareUpdaterWizard firmwareUpdaterWizard,
            FirmwareUpdaterViewModel parentViewModel,
            IReadOnlyList<DeviceViewModel> devicesToUpdate,
            IFirmwareUpdateData firmwareUpdateData);
    }
}
