/*
 * Keeps a gateway's settings in the project as one ordered list of items of mixed kinds (mode,
 * protocol conversion, routes count, protocol information, and anything else that is an
 * advanced-info item, such as a routing table). A caller finds and replaces an item by its
 * position in the list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Configurer.CommonObjects.GatewayClasses;
using Configurer.CommonObjects.Interfaces;

namespace CommonMxCommunication.DeviceStructs.Gateway
{
    /// <summary>
    /// Gateway settings kept in the project with the device.
    /// </summary>
    [DataContract]
    public class UniversalGatewayInfo : IDeviceAdvancedInfo
    {
        /// <summary>
        /// The list field itself is the data member, so the items are serialized with the device;
        /// readers get it only through the read-only Settings.
        /// </summary>
        [DataMember] private List<IDeviceAdvancedInfoItem> _settings = new List<IDeviceAdvancedInfoItem>();

        public IReadOnlyList<IDeviceAdvancedInfoItem> Settings => _settings;

        public void AddItem(IDeviceAdvancedInfoItem item) => _settings.Add(item);

        /// <summary>
        /// The index must already exist: the list indexer throws ArgumentOutOfRangeException rather
        /// than appending, so items are added first with AddItem.
        /// </summary>
        public void SetItem(int index, IDeviceAdvancedInfoItem item) => _settings[index] = item;
    }

    [DataContract]
    public class GatewayMode : IDeviceAdvancedInfoItem
    {
        [DataMember] public string SelectedMode { get; set; }
    }

    [DataContract]
    public class GatewayProtocolConversion : IDeviceAdvancedInfoItem
    {
        [DataMember] public string SelectedProtocol { get; set; }
    }

    [DataContract]
    public class GatewayRoutes : IDeviceAdvancedInfoItem
    {
        [DataMember] public int RoutesCount { get; set; }
    }

    [DataContract]
    public class EthernetProtocolInformation : IDeviceAdvancedInfoItem, IProtocolInformation
    {
        [DataMember] public IEnumerable<ParameterInformation> Info { get; set; }
    }

    [DataContract]
    public class UARTProtocolInformation : IDeviceAdvancedInfoItem, IProtocolInformation
    {
        [DataMember] public IEnumerable<ParameterInformation> Info { get; set; }
    }
}
