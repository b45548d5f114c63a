/*
 * Collapses one protocol's device configurations into one view model per base name. Each group
 * yields a single representative configuration, which is wrapped with its protocol and bundle
 * text.
 */
using System.Collections.Generic;
using System.Linq;
using CommunicationsUiControls.ViewModels;
using Configurer.CommonObjects.Interfaces;
using FenleLix.Brand.Properties;

namespace OfflineCommunication.Classes
{
  public static class ConfigurationsGetter
    {
          public static List<DeviceConfigurationViewModel> GetConfigs(string protocolName, IReadOnlyDictionary<string, IReadOnlyList<IDeviceConfiguration>> configurations)
        {
            // Names containing ')' are keyed by their first space-separated token, so "Dev (2)"
            // groups under "Dev". Other names key on themselves. A protocolName not in the
            // dictionary throws.
            var configEnumirable = configurations[protocolName].GroupBy(config => (config.Name.Contains(')')) ? config.Name.Split(' ').FirstOrDefault() : config.Name);
            if (protocolName == Resources.FileConfigurationProtocolName)
            {                
                // Substring matching means a later configuration from another group whose name
                // contains this key can be chosen.
                return
                     configEnumirable.Select(
                        groupItem =>
                        configurations[protocolName].Last(conf => conf.Name.Contains(groupItem.Key)))
                        .Select(t => new DeviceConfigurationViewModel(t, protocolName, t.Bundle.ToString()))
                        .ToList();
            }
            // An exact-name match wins, otherwise the group's last member.
            return configEnumirable
                .Select(
                    groupItem => configurations[protocolName].LastOrDefault(conf => conf.Name == groupItem.Key) ?? groupItem.Last())
                    .Select(t => new DeviceConfigurationViewModel(t, protocolName, t.Bundle.ToString()))
                    .ToList();
        }
    }
}
