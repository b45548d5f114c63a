using System;
using Configurer.CommonObjects.Interfaces;

namespace CommunicationsUiControls.ViewModels
{
    /// <summary>
    /// One device description offered for adding, as the protocol plug-ins list it: the
    /// description itself, the protocol that offers it and the file (or bundle) it comes from.
    /// </summary>
    public class DeviceConfigurationViewModel
    {
        public DeviceConfigurationViewModel(IDeviceConfiguration configuration, string protocol, string configurationPath)
        {
            Configuration = configuration;
            Protocol = protocol;
            ConfigurationPath = configurationPath;
            UniqueId = Guid.TryParse(configuration.Id, out var id) ? id : Guid.Empty;
        }

        public IDeviceConfiguration Configuration { get; }

        public string Protocol { get; }

        public string ConfigurationPath { get; }

        public Guid UniqueId { get; }

        public string Name => Configuration.Name;

        public string Version => Configuration.Version;

        public string Category => Configuration.Category;

        public override string ToString()
        {
            return Name;
        }
    }
}
