/*
 * Turns a loaded device configuration into a Device, or into a placeholder device that carries a
 * critical error when no configuration was loaded.
 */
using System.Collections.Generic;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Factories;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.CommonConfiguration;
using FenleLix.Localization.Properties;

namespace FileConfigurationCommunication.ApplicationLayer.Services
{
    internal sealed class ConstructDeviceService
    {
        public Device ConstructDeviceFromConfiguration(DeviceConfiguration deviceConfiguration, string configurationCategory, 
            string configurationName, IDeviceCommunicationSettings communicationSettings, List<AdditionalStatus> additionalStatuses)
        {
            // A null configuration yields a Device with no parameter catalogue or communication,
            // keeping only the name and one Critical unknown-error status; the category, settings
            // and caller's statuses are dropped in this branch.
            if (deviceConfiguration == null)
            {
                return new Device((ParameterCatalogue)null, (IDeviceCommunication)null, configurationName,
                    new List<AdditionalStatus> {new AdditionalStatus(ErrorLevel.Critical, Resources.FileConfiguration_UnknownError)}, null);
            }
            // Otherwise DeviceFactory builds the whole device, including the caller's statuses and
            // category.
            return DeviceFactory.CreateDevice(deviceConfiguration, communicationSettings, additionalStatuses, configurationCategory);
        }
    }
}
