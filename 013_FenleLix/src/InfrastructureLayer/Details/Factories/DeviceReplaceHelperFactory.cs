/*
 * Picks the device replacement helper from the runtime type of the device communication. An
 * MxDeviceCommunication gets the auto-detection view model, and anything else gets the view model
 * that also receives the injected search service.
 */
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.CommunicationClasses;
using FenleLix.InfrastructureLayer.Adapters;
using FenleLix.ViewModels;
using FenleLix.ViewModels.DeviceReplaceViewModels;

namespace FenleLix.InfrastructureLayer.Details.Factories
{
    public class DeviceReplaceHelperFactory : IDeviceReplaceHelperFactory
    {
        private readonly ISearchDeviceConfigurationService _searchDeviceConfigurationService;

        public DeviceReplaceHelperFactory(ISearchDeviceConfigurationService searchDeviceConfigurationService)
        {
            _searchDeviceConfigurationService = searchDeviceConfigurationService;
        }

        public IDeviceReplaceHelper GetDeviceReplaceHelper(MainWindowViewModel parentViewModel, IDeviceCommunication deviceCommunication)
        {
            // The type test is false for null, so a null communication takes the second branch.
            if (deviceCommunication is MxDeviceCommunication)
            {
                return AutoDetectionDeviceReplaceViewModel.Create(parentViewModel);
            }

            return JalmenexDeviceReplaceViewModel.Create(parentViewModel, _searchDeviceConfigurationService);
        }
    }
}
