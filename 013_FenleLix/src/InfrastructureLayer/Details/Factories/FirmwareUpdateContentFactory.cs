/*
 * Builds the view models for the steps of the firmware-update wizard, passing the wizard and
 * parent view model through to each step's static Create or CreateAsync. Only the progress step
 * needs more than its arguments. It gets a freshly built manager that combines the grandparent
 * view model, a device backuper, and paste and replace helper factories. The search-configuration
 * service injected here is used only by that replace helper factory.
 */
using Configurer.CommonObjects.Services.FirmwareServices;
using FenleLix.ApplicationLayer.FirmwareUpdateData;
using FenleLix.InfrastructureLayer.Adapters;
using FenleLix.InfrastructureLayer.Adapters.Presenters;
using FenleLix.ViewModels;
using FenleLix.ViewModels.UpdateFirmwareViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenleLix.InfrastructureLayer.Details.Factories
{
    public class FirmwareUpdateContentFactory : IFirmwareUpdateContentFactory
    {
        /// <summary>
        /// Held solely to be handed to each DeviceReplaceHelperFactory built in
        /// CreateFirmwareDevicesProgressControl.
        /// </summary>
        private readonly ISearchDeviceConfigurationService _searchDeviceConfigurationService;

        public FirmwareUpdateContentFactory(ISearchDeviceConfigurationService searchDeviceConfigurationService)
        {
            _searchDeviceConfigurationService = searchDeviceConfigurationService;
        }

        /// <summary>
        /// Delegates straight to FirmwareContentSelectionViewModel.Create with the arguments
        /// unchanged; the factory adds nothing of its own.
        /// </summary>
        public FirmwareContentSelectionViewModel CreateFirmwareContentSelectionControl(FirmwareUpdaterWizard firmwareUpdaterWizard,
                                                                                FirmwareUpdaterViewModel parentViewModel,
                                                                                IFirmwareContentUpdate content,
                                                                                IReadOnlyList<DeviceViewModel> devices)
        {
            return FirmwareContentSelectionViewModel.Create(firmwareUpdaterWizard, parentViewModel, content, devices);
        }

        /// <summary>
        /// Same pass-through for the device-selection step, which also receives the firmware update
        /// data.
        /// </summary>
        public FirmwareDevicesSelectionViewModel CreateFirmwareDevicesSelectionControl(FirmwareUpdaterWizard firmwareUpdaterWizard,
                                                                                       FirmwareUpdaterViewModel parentViewModel,
                                                                                       IReadOnlyList<DeviceViewModel> devicesToUpdate,
                                                                                       IFirmwareUpdateData firmwareUpdateData)
        {
            return FirmwareDevicesSelectionViewModel.Create(firmwareUpdaterWizard, parentViewModel, devicesToUpdate, firmwareUpdateData);
        }

        /// <summary>
        /// Pass-through that takes a single device rather than a list.
        /// </summary>
        public FirmwareHighestVersionViewModel CreateFirmwareHighestVersionControl(FirmwareUpdaterWizard firmwareUpdaterWizard,
                                                                                   FirmwareUpdaterViewModel parentViewModel,
                                                                                   DeviceViewModel device)
        {
            return FirmwareHighestVersionViewModel.Create(firmwareUpdaterWizard, parentViewModel, device);
        }

        public async Task<FirmwareSelectionViewModel> CreateFirmwareSelectionControl(FirmwareUpdaterWizard firmwareUpdaterWizard,
                                                                                     FirmwareUpdaterViewModel parentViewModel,
                                                                                     IReadOnlyList<DeviceViewModel> devices)
        {
            // The only asynchronous step. A new FirmwareSelectionManager is built around the
            // wizard on every call, and the view model is returned once CreateAsync completes, so
            // callers must await it.
            var firmwareSelectionManager = new FirmwareSelectionManager(firmwareUpdaterWizard);
            return await FirmwareSelectionViewModel.CreateAsync(firmwareSelectionManager, parentViewModel, devices);
        }

        public FirmwareDevicesProgressViewModel CreateFirmwareDevicesProgressControl(FirmwareUpdaterWizard firmwareUpdaterWizard,
                                                                                     FirmwareUpdaterViewModel parentViewModel,
                                                                                     IReadOnlyList<DeviceViewModel> devicesToUpdate,
                                                                                     IFirmwareUpdateData firmwareUpdateData)
        {
            // Passes parentViewModel.ParentViewModel, the view model one level above the updater,
            // not the updater itself. Each call creates a new backuper and new helper factories,
            // so no two progress steps share them.
            var firmwareDevicesProgressManager = new FirmwareDevicesProgressManager(parentViewModel.ParentViewModel,
                                                                                    new Configurer.CommonObjects.ConfigurationClasses.DeviceBackuper(),
                                                                                    new DevicePasteHelperFactory(),
                                                                                    new DeviceReplaceHelperFactory(_searchDeviceConfigurationService));
            return FirmwareDevicesProgressViewModel.Create(parentViewModel,
                                                           firmwareDevicesProgressManager,
                                                           devicesToUpdate,
                                                           firmwareUpdateData);
        }
    }
}
