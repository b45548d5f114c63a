/*
 * Wraps another configuration loader with a repository-backed cache: a configuration already
 * stored under the view model's id is returned directly, otherwise the wrapped loader runs and its
 * result is stored for later calls. Both dependencies are required at construction.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FileConfigurationCommunication.ApplicationLayer.Interfaces;
using FileConfigurationCommunication.DomainLayer.Interfaces;
using CommunicationsUiControls.ViewModels;
using Jalmenex.CommonConfiguration;

namespace FileConfigurationCommunication.ApplicationLayer.Services
{
    internal sealed class LoadDeviceConfigurationServiceProxy : ILoadDeviceConfiguration
    {
        private readonly ILoadDeviceConfiguration _deviceConfigurationsManager;
        private readonly IDeviceConfigurationRepository _deviceConfigurationRepository;

        public LoadDeviceConfigurationServiceProxy(ILoadDeviceConfiguration deviceConfigurationsManager, 
            IDeviceConfigurationRepository deviceConfigurationRepository)
        {
            _deviceConfigurationsManager = deviceConfigurationsManager ?? throw new ArgumentNullException("deviceConfigurationsManager");
            _deviceConfigurationRepository = deviceConfigurationRepository ?? throw new ArgumentNullException("deviceConfigurationRepository");
        }

        public async Task<DeviceConfiguration> LoadConfigurationAsync(DeviceConfigurationViewModel configurationViewModel, CancellationToken cancellationToken)
        {
            // A cache hit skips the wrapped loader and its await, so the returned task is already
            // complete.
            if (_deviceConfigurationRepository.Contains(configurationViewModel.UniqueId))
            {
                return _deviceConfigurationRepository.LoadById(configurationViewModel.UniqueId);
            }

            var config = await _deviceConfigurationsManager.LoadConfigurationAsync(configurationViewModel, cancellationToken);
            // Only non-null results with a non-empty id are cached, keyed by the configuration's
            // own id rather than the view model's; the Contains check keeps an id from being
            // stored twice.
            if ((config != null) && (config.UniqueId != Guid.Empty) && !_deviceConfigurationRepository.Contains(config.UniqueId))
            {
                _deviceConfigurationRepository.Store(config);
            }
            return config;
        }
    }
}
