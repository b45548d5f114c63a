using System.Collections.Generic;
using System.Linq;
using CommunicationsUiControls.ViewModels;
using Configurer.CommonObjects.Interfaces;
using FenleLix.Brand.Properties;
using System;
using FenleLix.Localization.Properties;

namespace OfflineCommunication.Classes
{
	/// <summary>
	/// Builds one entry per device name within a protocol, picking the last matching configuration
	/// in the list.
	/// </summary>
	public static class ConfigurationsManager
	{
		public static IEnumerable<DeviceConfigurationViewModel> GetConfigs(
			string protocolName,
			IReadOnlyDictionary<string, IReadOnlyList<IDeviceConfiguration>> configurations)
		{
			// Groups by the same display name rule as OfflineViewModel: names containing ')' are
			// cut at the first space.
			var groups = configurations[protocolName].GroupBy(
				config => config.Name.Contains(")")
					? config.Name.Split(' ').FirstOrDefault()
					: config.Name);

			if (string.Equals(protocolName, FenleLix.Brand.Properties.Resources.FileConfigurationProtocolName, StringComparison.CurrentCultureIgnoreCase))
			{
				// File configuration matches by Contains, so a grouped name like
				// "ABC" can also match "ABCD" if that comes later.
				return groups.Select(groupItem => configurations[protocolName].Last(conf => conf.Name.Contains(groupItem.Key))).Select(
					t => new DeviceConfigurationViewModel(t, protocolName, t.Bundle.ToString()));
			}

			if (string.Equals(protocolName, FenleLix.Localization.Properties.Resources.ModbusRtu, StringComparison.CurrentCultureIgnoreCase))
			{
				return groups.Select(groupItem => groupItem.Last()).Select(t => new DeviceConfigurationViewModel(t, protocolName, t.Bundle.ToString()));
			}

			// Other protocols take the last configuration named exactly as the key, or, for a group
			// keyed by a cut name with no such configuration, the last of the group.
			return groups.Select(groupItem => configurations[protocolName].LastOrDefault(conf => string.Equals(conf.Name, groupItem.Key)) ?? groupItem.Last()).Select(
				t => new DeviceConfigurationViewModel(t, protocolName, t.Bundle.ToString()));
		}
	}
}
