/*
 * Keeps a project's ordered device list with its name, group name, version and last-change time
 * for data-contract serialization. AddDevice, InsertDevice and AddDevices skip devices whose Id is
 * already listed, subscribe to each added device's online-status and name events, and record
 * devices added while offline. These methods and RemoveDevice refresh the change time and raise
 * DevicesChanged, unless they return early for an unknown anchor or device. The first time a
 * subscribed device reports online without a conflict, its parameter difference check starts on
 * the thread pool and the project stops listening to its online status. Deserialization subscribes
 * every loaded device the same way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.CommunicationClasses;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.Configuration;
using FenleLix.Localization.Properties;

namespace Configurer.CommonObjects.ProjectClasses
{
    [DataContract]
    public sealed class Project
    {
        /// <summary>
        /// Holds the device order. Devices exposes it read-only, so every change goes through the
        /// methods that manage event subscriptions.
        /// </summary>
        [DataMember(IsRequired = true)]
        [SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes")]
        [SuppressMessage("Microsoft.MSInternal", "CA904:DeclareTypesInMicrosoftOrSystemNamespace")]
        private readonly List<Device> _devices = new List<Device>();

        [DataMember(IsRequired = true)]
        [SuppressMessage("Microsoft.MSInternal", "CA905:SystemNamespaceShouldNotContainDeclaredTypes")]
        private string _deviceGroupName;

        /// <summary>
        /// Static and shared by every Project: AddKnownTypes grows it for all instances, and
        /// GetKnownTypes reads it.
        /// </summary>
        private static readonly List<Type> KnownTypes = new List<Type> { typeof(Project),
            typeof(EventHandler),
            typeof(Device),
            typeof(Parameter),
            typeof(DeviceOfflineCommunication)};

        /// <summary>
        /// Local time of the last change, serialized with the project and exposed as
        /// LastChagnesTime.
        /// </summary>
        [DataMember]
        private DateTime _lastChagnesTime;

        /// <summary>
        /// The data contract serializer does not run this constructor, so a loaded project keeps
        /// the Version read from its file, which IsUpToDateVersion then checks.
        /// </summary>
        public Project()
        {
            Version = Config.CurrentProjectVersion;

            ProjectName = Resources.DefaultProjectName;
        }

        public IEnumerable<Device> Devices
        {
            [SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes")]
            [SuppressMessage("Microsoft.MSInternal", "CA904:DeclareTypesInMicrosoftOrSystemNamespace")]
            [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
            get { return _devices; }
        }

        [DataMember]
        public string ProjectName { get; set; }

        [DataMember]
        public Version Version { get; private set; }

        public DateTime LastChagnesTime => _lastChagnesTime;

        /// <summary>
        /// Only Major and Minor count: project 2.3.1 against current 2.3.5 is up to date, and a
        /// null Version is not.
        /// </summary>
        public bool IsUpToDateVersion
        {
            get
            {
                var lastAvailableVersion = Config.CurrentProjectVersion;
                return Version?.Major == lastAvailableVersion.Major && Version?.Minor == lastAvailableVersion.Minor;
            }
        }

        /// <summary>
        /// Not serialized and, like all initializers, skipped on deserialization; OnDeserialized
        /// rebuilds it.
        /// </summary>
        private List<Device> _firstTimeOfflineDevices = new List<Device>();

        [field: NonSerialized]
        public event EventHandler DevicesChanged;

        [SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes")]
        [SuppressMessage("Microsoft.MSInternal", "CA904:DeclareTypesInMicrosoftOrSystemNamespace")]
        [SuppressMessage("Microsoft.Globalization", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Is it required?")]
        public void AddDevice(Device device)
        {
            // A device whose Id is already listed is not added, yet the change time is still
            // refreshed and DevicesChanged still raised.
            if (Devices.All(x => x.Id != device.Id))
            {
                _devices.Add(device);
                if (!device.IsDeviceOnline)
                {
                    _firstTimeOfflineDevices.Add(device);
                }
                // Subscription does not depend on the online state, so a device added while online
                // still triggers the check on its next online report.
                device.DeviceOnlineStatusChanged += OnDeviceOnlineStatusChanged;
                device.UserDeviceNameChanged += OnUserDeviceNameChanged;
            }

            RefreshLastChangesTime();
            OnDevicesChanged();
        }

        [SuppressMessage("Microsoft.Globalization", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void InsertDevice(Device anchor, Device device)
        {
            // An unknown anchor ends the call with no refresh and no event.
            if (!Devices.Contains(anchor))
                return;

            var index = _devices.IndexOf(anchor);
            if (Devices.All(x => x.Id != device.Id))
            {
                // The new device goes right after the anchor: an anchor at index 0 puts it at
                // index 1.
                _devices.Insert(index + 1, device);
                if (!device.IsDeviceOnline)
                {
                    _firstTimeOfflineDevices.Add(device);
                }
                device.DeviceOnlineStatusChanged += OnDeviceOnlineStatusChanged;
                device.UserDeviceNameChanged += OnUserDeviceNameChanged;
            }

            RefreshLastChangesTime();
            OnDevicesChanged();
        }

        [SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes")]
        [SuppressMessage("Microsoft.MSInternal", "CA904:DeclareTypesInMicrosoftOrSystemNamespace")]
        [SuppressMessage("Microsoft.Globalization", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Is it required?")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public void AddDevices(IEnumerable<Device> devices)
        {
            // The filter runs lazily against the growing list, so when two input devices share an
            // Id only the first is added.
            foreach (var device in devices.Where(device => Devices.All(x => x.Id != device.Id)))
            {
                _devices.Add(device);
                if (!device.IsDeviceOnline)
                {
                    _firstTimeOfflineDevices.Add(device);
                }
                device.DeviceOnlineStatusChanged += OnDeviceOnlineStatusChanged;
                device.UserDeviceNameChanged += OnUserDeviceNameChanged;
            }

            RefreshLastChangesTime();
            OnDevicesChanged();
        }

        public void RefreshLastChangesTime()
        {
            // DateTime.Now gives local time, so the stored value depends on the machine's time
            // zone.
            _lastChagnesTime = DateTime.Now;
        }

        [SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes")]
        [SuppressMessage("Microsoft.MSInternal", "CA904:DeclareTypesInMicrosoftOrSystemNamespace")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
        public void RemoveDevice(Device device)
        {
            // Removing a device that is not listed ends the call with no refresh and no event.
            if (!Devices.Contains(device))
                return;

            _devices.Remove(device);
            // Unsubscribing is harmless when the online handler has already removed itself.
            device.DeviceOnlineStatusChanged -= OnDeviceOnlineStatusChanged;
            device.UserDeviceNameChanged -= OnUserDeviceNameChanged;

            if (_firstTimeOfflineDevices.Contains(device))
                _firstTimeOfflineDevices.Remove(device);

            RefreshLastChangesTime();
            OnDevicesChanged();
        }

        public string DeviceGroupName
        {
            get
            {
                return _deviceGroupName;
            }
            set
            {
                // An unchanged name skips the refresh, and a group name change never raises
                // DevicesChanged.
                if (value == _deviceGroupName)
                {
                    return;
                }

                _deviceGroupName = value;
                RefreshLastChangesTime();
            }
        }

        private void OnDevicesChanged()
        {
            DevicesChanged?.Invoke(this, new EventArgs());
        }

        private void OnDeviceOnlineStatusChanged(object sender, bool isOnline)
        {
            try
            {
                // Offline reports, non-Device senders and conflicting devices are ignored. Such
                // devices stay subscribed, so a later online report is handled again.
                if (!isOnline)
                    return;

                var device = sender as Device;
                if (device == null)
                    return;

                if (device.IsDeviceConflict)
                    return;

                // The check runs unawaited on the thread pool, and its exceptions are not caught
                // by this try block.
                System.Threading.Tasks.Task.Factory.StartNew(device.CheckParameterValuesForDifference);

                _firstTimeOfflineDevices.Remove(device);
                // Unsubscribing here makes the check run once per device each time it is added or
                // loaded.
                device.DeviceOnlineStatusChanged -= OnDeviceOnlineStatusChanged;
            }
            catch (Exception ex)
            {
                JalmenexLogging.LogErrorException(typeof(Project), "OnDeviceOnlineStatusChanged", "", ex, "");
            }
        }

        private void OnUserDeviceNameChanged(object sender, bool isChanged)
        {
            // Every name change event refreshes the change time, whatever isChanged says.
            RefreshLastChangesTime();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // All loaded devices are treated as not yet seen online, whatever their state, and are
            // subscribed to both events.
            _firstTimeOfflineDevices = new List<Device>();
            _firstTimeOfflineDevices.AddRange(Devices);

            foreach (var device in _firstTimeOfflineDevices)
            {
                device.DeviceOnlineStatusChanged += OnDeviceOnlineStatusChanged;
                device.UserDeviceNameChanged += OnUserDeviceNameChanged;
            }
        }

        /// <summary>
        /// Builds a new list on each call, with Device.KnownTypes first and then the project's
        /// shared types.
        /// </summary>
        public List<Type> GetKnownTypes()
        {
            var knowntypes = new List<Type>();
            knowntypes.AddRange(Device.KnownTypes);
            knowntypes.AddRange(KnownTypes);
            return knowntypes;
        }

        /// <summary>
        /// Types already present are skipped, so repeated registration adds nothing.
        /// </summary>
        public static void AddKnownTypes(IEnumerable<Type> knownTypes)
        {
            foreach (var knownType in knownTypes)
            {
                if (!KnownTypes.Contains(knownType))
                    KnownTypes.Add(knownType);
            }
        }
    }
}
