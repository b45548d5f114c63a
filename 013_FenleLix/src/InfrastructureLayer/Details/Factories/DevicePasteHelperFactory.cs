/*
 * Chooses a paste helper for a protocol name by comparing it, case-insensitively under the current
 * culture, against three resource strings in turn: the file configuration protocol, Modbus RTU and
 * HART. The first match wins, and each call builds a new helper around the given clipboard.
 */
using CommonFileConfigurationCommunication.Helpers;
using CommonMxCommunication.Helpers;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Interfaces;
using FenleLix.InfrastructureLayer.Adapters;
using BrandResources = FenleLix.Brand.Properties.Resources;
using FenleLix.Localization.Properties;
using System;

namespace FenleLix.InfrastructureLayer.Details.Factories
{
    public class DevicePasteHelperFactory: IDevicePasteHelperFactory
    {
        public IDevicePasteHelper GetDevicePasteHelper(string protocolName, Clipboard clipboard)
        {
            if (string.Equals(protocolName, 
                BrandResources.FileConfigurationProtocolName, 
                StringComparison.CurrentCultureIgnoreCase))
            {
                return new JalmenexDevicePasteHelper(clipboard);
            }

            if (string.Equals(protocolName,
                Resources.ModbusRtu,
                StringComparison.CurrentCultureIgnoreCase))
            {
                return new ModbusDevicePasteHelper(clipboard);
            }

            if (string.Equals(protocolName,
                Resources.HartProtocol_Name,
                StringComparison.CurrentCultureIgnoreCase))
            {
                return new HartDevicePasteHelper(clipboard);
            }

            // Every unmatched name ends up here. string.Equals returns false for a null
            // protocolName, so a null name also gets the generic DevicePasteHelper.
            return new DevicePasteHelper(clipboard);
        }
    }
}
