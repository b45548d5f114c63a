/*
 * Defines the contract for talking to one device. It covers the device's address and identity,
 * online checks, reading and writing parameters and attributes, rereading the whole device,
 * pinging, and looking up optional services. Services are found either by type through GetService
 * or as a name-keyed dictionary. The service interfaces under Services derive from IDeviceService.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;

namespace Configurer.CommonObjects.CommunicationClasses
{
    public interface IDeviceCommunication
    {
        string ProtocolName { get; }

        string Address { get; }
        string Version { get; }
        string IdentityHash { get; }

        ICommunicationSettings GetCommunicationSettings();

        string AdditionalInfo { get; }
        Device CurrentDevice { get; set; }

        Bitmap OnlineImage { get; set; }
        Bitmap OfflineImage { get; set; }

        /// <summary>
        /// Both checks return a DeviceOnlineStatus rather than a bool, so callers can tell
        /// protection and mismatch cases apart from plain offline.
        /// </summary>
        Task<DeviceOnlineStatus> CheckIsOnline();
        Task<DeviceOnlineStatus> CheckIsAutoDetected();
        Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters);
        Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters);
        /// <summary>
        /// The values read come back in a dictionary keyed by Parameter.
        /// </summary>
        Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters);

        /// <summary>
        /// The attribute methods also take the parameters that carry those attributes.
        /// </summary>
        Task<ReadWriteResult> WriteAttributes(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes);
        Task<ReadWriteResult> UpdateAttributes(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes);
        Task<Dictionary<Attribute, object>> ReadAttributesValues(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes);

        Task<Device> RereadDevice(string password, CancellationToken cancellationToken);

        Task<bool> Ping(CancellationToken cancellationToken);

        /// <summary>
        /// The class constraint allows null as a result.
        /// </summary>
        T GetService<T>() where T : class;
        IDictionary<string, IDeviceService> GetServices();
    }

    public interface IDeviceService
    {
        string Name { get; }
    }
}
