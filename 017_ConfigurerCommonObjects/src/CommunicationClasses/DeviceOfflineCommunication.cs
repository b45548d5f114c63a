/*
 * Stands in for a device connection when no device is reachable, and it serializes as a data
 * contract. Every status check reports Offline and Ping returns false. Writes and updates report
 * every given item as successful without sending anything. Reads return empty dictionaries, and
 * rereading returns CurrentDevice as it is. Services come from the dictionary given to the
 * constructor, and GetService exposes only the protocol-info entry.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;

namespace Configurer.CommonObjects.CommunicationClasses
{
    [DataContract]
    public class DeviceOfflineCommunication : IDeviceCommunication
    {
        [DataMember]
        private readonly Dictionary<string, IDeviceService> _possibleDeviceServices;

        [DataMember]
        public string ProtocolName { get; private set; }

        /// <summary>
        /// There is no address offline, so this is always the empty string.
        /// </summary>
        public string Address => string.Empty;

        [DataMember] public string Version { get; private set; }

        public string IdentityHash { get; private set; }

        /// <summary>
        /// There are no communication settings offline, so callers get null.
        /// </summary>
        public ICommunicationSettings GetCommunicationSettings()
        {
            return null;
        }

        [DataMember]
        public string AdditionalInfo { get; private set; }

        [DataMember]
        public Device CurrentDevice { get; set; }

        [DataMember]
        public Bitmap OnlineImage { get; set; }

        [DataMember]
        public Bitmap OfflineImage { get; set; }

        public IReadOnlyDictionary<string, IDeviceService> PossibleDeviceServices => _possibleDeviceServices;

        /// <summary>
        /// This returns Offline without awaiting anything, so the returned task is already
        /// complete.
        /// </summary>
        public async Task<DeviceOnlineStatus> CheckIsOnline()
        {
            return DeviceOnlineStatus.Offline;
        }

        public async Task<DeviceOnlineStatus> CheckIsAutoDetected()
        {
            return DeviceOnlineStatus.Offline;
        }

        /// <summary>
        /// Every given parameter is reported as updated with a Success status, and nothing is
        /// transmitted. The sequence is enumerated once by ToList.
        /// </summary>
        public async Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters)
        {
           return new ReadWriteResult(parameters.ToList());
        }

        public async Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters)
        {
            return new ReadWriteResult(parameters.ToList());
        }

        /// <summary>
        /// The result is always empty, so callers find no value for any requested parameter.
        /// </summary>
        public async Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters)
        {
            return new Dictionary<Parameter, object>();
        }

        /// <summary>
        /// Like the parameter writes, every given attribute is reported as updated, and the
        /// parameter list is not used.
        /// </summary>
        public async Task<ReadWriteResult> WriteAttributes(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes)
        {
            return new ReadWriteResult(attributes.ToList());
        }

        public async Task<ReadWriteResult> UpdateAttributes(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes)
        {
            return new ReadWriteResult(attributes.ToList());
        }

        public async Task<Dictionary<Attribute, object>> ReadAttributesValues(
            IEnumerable<Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes)
        {
            return new Dictionary<Attribute, object>();
        }

        /// <summary>
        /// The password and cancellation token are ignored, and the device already held is
        /// returned.
        /// </summary>
        public async Task<Device> RereadDevice(string password, CancellationToken cancellationToken)
        {
            return CurrentDevice;
        }

        public async Task<bool> Ping(CancellationToken cancellationToken)
        {
            return false;
        }

        /// <summary>
        /// Only a request for IProtocolInfoService is served. The match is on the type's simple
        /// name, and that name must also be the dictionary key. Every other T, a missing key or a
        /// stored service of another type gives null.
        /// </summary>
        public T GetService<T>() where T : class
        {
            if (typeof(T).Name == typeof(IProtocolInfoService).Name)
            {
                _possibleDeviceServices.TryGetValue(typeof(T).Name, out var protocolInfo);
                return (protocolInfo as T);
            }
            return null;
        }

        public DeviceOfflineCommunication(
            IEnumerable<KeyValuePair<string, IDeviceService>> possbileServices,
            Bitmap onlineImage = null,
            Bitmap offlineImage = null,
            string offlineCommunicationName = "",
            string programName = "")
        {
            OnlineImage = onlineImage;
            OfflineImage = offlineImage;
            ProtocolName = offlineCommunicationName;
            Version = programName;
            // The pairs are copied into a new dictionary, so a duplicate key in the input makes
            // ToDictionary throw ArgumentException.
            _possibleDeviceServices = possbileServices.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        /// <summary>
        /// The internal dictionary itself is returned, so changes a caller makes through it also
        /// show in PossibleDeviceServices and GetService.
        /// </summary>
        public IDictionary<string, IDeviceService> GetServices()
        {
            return _possibleDeviceServices;
        }
    }
}
