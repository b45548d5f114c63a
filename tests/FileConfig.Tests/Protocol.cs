using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.ViewModels;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm.POCO;
using FileConfigurationCommunication.ApplicationLayer.Services;
using FileConfigurationCommunication.InfrastructureLayer.Repositories;
using FileConfigurationCommunication.InfrastructureLayer.Services;

namespace FileConfig.Tests
{
    /// <summary>
    /// MainCommunication's view models and services, created and joined by the same statements as in
    /// its constructor. Under Mono the class MainCommunication cannot load (its CommonProtocolView
    /// and ReplaceCommunicationView properties are WPF ContentControls), so its constructor steps
    /// that need no WPF are taken here: FindDevices without Application.Current's dispatcher, and
    /// FindDeviceAsync's choice between the manual and the automatic search.
    /// </summary>
    public sealed class Protocol
    {
        public Protocol()
        {
            CommonViewModel = ViewModelSource.Create(() => new CommonProtocolViewModel(false));
            FindViewModel = ViewModelSource.Create(() => new FindViewModel(8, true));
            Discover = new DiscoverConfigurationsService();
            var loadDeviceConfigurationService = new LoadDeviceConfigurationServiceProxy(new LoadDeviceConfigurationService(), new DeviceConfigurationRepository());
            var constructServie = new ConstructDeviceService();
            var readDeviceService = new ReadDeviceService();
            var discoverValidD = new DiscoverValidVersionDeviceService(CommonViewModel, loadDeviceConfigurationService, constructServie);
            Manual = new ManualSearchDeviceService(CommonViewModel, loadDeviceConfigurationService, constructServie, readDeviceService, discoverValidD);
            Auto = new AutoSearchDeviceService(CommonViewModel, new AutoDiscoverDeviceService(CommonViewModel, loadDeviceConfigurationService), readDeviceService, discoverValidD);
            Construct = constructServie;

            foreach (var device in Discover.DiscoverConfigurations())
                CommonViewModel.DeviceConfigs.Add(device);
            DeviceConfigurations = CommonViewModel.DeviceConfigs.Select(config => config.Configuration).ToList();
        }

        public CommonProtocolViewModel CommonViewModel { get; }

        public FindViewModel FindViewModel { get; }

        internal DiscoverConfigurationsService Discover { get; }

        internal ManualSearchDeviceService Manual { get; }

        internal AutoSearchDeviceService Auto { get; }

        internal ConstructDeviceService Construct { get; }

        public IReadOnlyList<IDeviceConfiguration> DeviceConfigurations { get; }

        public async Task<Device> FindDeviceAsync(CommunicationChannel channel, CancellationToken cancellationToken) =>
            CommonViewModel.IsManualSetMode
                ? await Manual.FindDeviceAsync(channel, FindViewModel.DeviceAddress, cancellationToken)
                : await Auto.FindDeviceAsync(channel, FindViewModel.DeviceAddress, cancellationToken);
    }
}
