using System.Collections.Generic;
using System.Linq;
using Configurer.CommonObjects.CommunicationClasses;
using FileConfig.Tests;
using FileConfigurationCommunication;
using FileConfigurationCommunication.InfrastructureLayer.Services;

namespace Firmware.Tests
{
    /// <summary>
    /// The file-configuration plug-in (034), joined as FileConfig.Tests' Bench joins it (its
    /// constructor builds WPF views and fills its list through WPF's dispatcher, which Mono lacks).
    /// Its refresh does the plug-in's own steps (both lists cleared, the configurations discovered
    /// again by its service and listed) without handing each one to the dispatcher; the list its
    /// view shows, filled on the dispatcher too, is left out.
    /// </summary>
    internal sealed class FileConfiguration : MainCommunication, ICommunication
    {
        public static FileConfiguration Create() => (FileConfiguration) Bench.Plugin(typeof(FileConfiguration));

        void ICommunication.RefreshConfigurations(IEnumerable<ICommunication> communications)
        {
            CommonViewModel.DeviceConfigs.Clear();
            CommonViewModel.DisplayedDeviceConfigs.Clear();
            foreach (var configuration in new DiscoverConfigurationsService().DiscoverConfigurations())
                CommonViewModel.DeviceConfigs.Add(configuration);
            typeof(MainCommunication).GetProperty(nameof(DeviceConfigurations))
                .SetValue(this, CommonViewModel.DeviceConfigs.Select(config => config.Configuration).ToList());
        }
    }
}
