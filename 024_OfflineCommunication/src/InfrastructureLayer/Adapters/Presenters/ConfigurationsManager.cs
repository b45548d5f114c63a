/*
 * Turns one protocol's device configurations into one view model per name group, so a picker shows
 * one entry for each configuration family. A name containing ')' is keyed by its first
 * space-separated word, and any other name by the whole name. For example, "Pump (1)", "Pump (2)"
 * and "Pump" all share the key "Pump". Which member of a group is shown depends on the protocol.
 * The result is deferred, so the selection runs again each time it is enumerated.
 */
using System.Collections.Generic;
using Configurer.CommonObjects.Interfaces;
using BrandResources = FenleLix.Brand.Properties.Resources;
using FenleLix.Localization.Properties;
using CommunicationsUiControls.ViewModels;
using System.Linq;

namespace OfflineCommunication.InfrastructureLayer.Adapters.Presenters
{
    public static class ConfigurationsManager
    {
        public static IEnumerable<DeviceConfigurationViewModel> SelectConfigs(string protocolName,
            IReadOnlyDictionary<string, IReadOnlyList<IDeviceConfiguration>> configurations)
        {
            // The dictionary indexer runs at once and throws KeyNotFoundException when
            // protocolName is not a key; only the grouping is deferred.
            var groups = configurations[protocolName]
                    .GroupBy(
                        config => config.Name.Contains(')')
                            ? config.Name.Split(' ')
                                .FirstOrDefault()
                            : config.Name
                    );

            // Protocol names compare case-insensitively in the current culture, while group keys
            // below compare ordinally.
            if (string.Equals(
                protocolName,
                BrandResources.FileConfigurationProtocolName,
                System.StringComparison.CurrentCultureIgnoreCase))
            {
                // Each group takes the last configuration in the whole list whose name contains
                // the key anywhere. With "Pump (1)" then "Pump (2)", the "Pump" entry wraps "Pump
                // (2)". Every name contains its own key, so Last finds a match.
                return groups
                    .Select(groupItem => configurations[protocolName]
                        .Last(conf => conf.Name.Contains(groupItem.Key)))
                    .Select(t => new DeviceConfigurationViewModel(t, protocolName, t.Bundle.ToString()));
            }
            else if (string.Equals(
                protocolName,
                Resources.ModbusRtu,
                System.StringComparison.CurrentCultureIgnoreCase))
            {
                // Rebuilds each group from the full list with the same key rule and takes its last
                // member in list order.
                return groups
                    .Select(group => configurations[protocolName]
                        .Where(
                            deviceConfiguration => string.Equals(
                                    deviceConfiguration.Name.Contains(')')
                                        ? deviceConfiguration.Name.Split(' ').FirstOrDefault()
                                        : deviceConfiguration.Name,
                                    group.Key
                                )))
                    .Select(deviceConfigurations =>
                    {
                        var configExtended = deviceConfigurations.ToList();
                        return new DeviceConfigurationViewModel(configExtended.Last(), protocolName, configExtended.Last().Bundle.ToString());
                    });
            }

            // The last name equal to the key is used; a group keyed by a cut name with no such
            // name uses its own last member.
            return groups
                .Select(groupItem => configurations[protocolName]
                    .LastOrDefault(conf => string.Equals(conf.Name, groupItem.Key)) ?? groupItem.Last())
                .Select(t => new DeviceConfigurationViewModel(t, protocolName, t.Bundle.ToString()));
        }
    }
}
