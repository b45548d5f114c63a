/*
 * Keeps device configurations in memory, keyed by UniqueId. Store throws if that id is already
 * stored and LoadById throws if it is absent, so callers check Contains first.
 */
using System;
using System.Collections.Generic;
using FileConfigurationCommunication.DomainLayer.Interfaces;
using Jalmenex.CommonConfiguration;

namespace FileConfigurationCommunication.InfrastructureLayer.Repositories
{
	/// <summary>
	/// 	Реализация репозитория для хранения конфигураций устройств в памяти.
	/// </summary>
	internal class DeviceConfigurationRepository : IDeviceConfigurationRepository
	{
		private readonly Dictionary<Guid, DeviceConfiguration> _deviceConfigurations = new Dictionary<Guid, DeviceConfiguration>();

		public void Store(DeviceConfiguration deviceConfiguration)
		{
			_deviceConfigurations.Add(deviceConfiguration.UniqueId, deviceConfiguration);
		}

		public DeviceConfiguration LoadById(Guid id)
		{
			return _deviceConfigurations[id];
		}

		public bool Contains(Guid id)
		{
			return _deviceConfigurations.ContainsKey(id);
		}
	}
}
