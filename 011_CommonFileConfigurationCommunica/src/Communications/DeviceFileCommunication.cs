using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Options;
using CommonFileConfigurationCommunication.Services;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using FenleLix.Localization.Properties;
using Jalmenex.Common.Tools.Logging;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace CommonFileConfigurationCommunication.Communications
{
    /// <summary>
    /// What the Jalmenex and HART device communications of a file-described device share: the
    /// services built from the file, the online and conflict checks, and writes followed by the
    /// save-config parameters. Subclasses read and write one parameter over their protocol.
    /// </summary>
    [DataContract(IsReference = true)]
    public abstract class DeviceFileCommunication : IDeviceCommunication
    {
        [DataMember]
        private Dictionary<string, IDeviceService> _services;

        protected DeviceFileCommunication(string protocolName, string address, IReadOnlyDictionary<string, IDeviceService> services)
        {
            ProtocolName = protocolName;
            Address = address;
            _services = services.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        [DataMember]
        public string ProtocolName { get; private set; }

        [DataMember]
        public string Address { get; private set; }

        /// <summary>The firmware version, read with the parameter that carries a VersionInfoOption.</summary>
        [DataMember]
        public string Version { get; protected set; }

        /// <summary>The hash of the configuration file the device was built from.</summary>
        [DataMember]
        public string IdentityHash { get; set; }

        [DataMember]
        public string AdditionalInfo { get; set; }

        [DataMember]
        public Device CurrentDevice { get; set; }

        [DataMember]
        public Bitmap OnlineImage { get; set; }

        [DataMember]
        public Bitmap OfflineImage { get; set; }

        public abstract ICommunicationSettings GetCommunicationSettings();

        protected abstract Task<object> ReadParameter(Parameter parameter);

        protected abstract Task WriteParameter(Parameter parameter);

        /// <summary>Called before a cycle of reads.</summary>
        protected virtual void StartReading()
        {
        }

        /// <summary>
        /// Online when every online-check parameter is read; the device at the address is another
        /// one (OnlineTreeMismatch) when a conflict-check parameter differs from the value the file
        /// gives it. Without online-check parameters the device counts as offline.
        /// </summary>
        public virtual async Task<DeviceOnlineStatus> CheckIsOnline()
        {
            var onlineParameters = GetService<OnlineCheckService>()?.OnlineCheckParameters?.ToList() ?? new List<Parameter>();
            if (!onlineParameters.Any())
                return DeviceOnlineStatus.Offline;
            var values = await ReadParametersValues(onlineParameters);
            if (values.Count != onlineParameters.Count)
                return DeviceOnlineStatus.Offline;
            var version = values.Keys.FirstOrDefault(p => p.Options.OfType<VersionInfoOption>().Any());
            if (version != null)
                Version = values[version]?.ToString();

            var conflictParameters = GetService<ConflictCheckService>()?.ConflictCheckParameters?.ToList() ?? new List<Parameter>();
            var conflictValues = await ReadParametersValues(conflictParameters);
            return conflictParameters.Any(p => !conflictValues.TryGetValue(p, out var value) || !Equals(value, p.Value))
                ? DeviceOnlineStatus.OnlineTreeMismatch
                : DeviceOnlineStatus.Online;
        }

        public Task<DeviceOnlineStatus> CheckIsAutoDetected() => CheckIsOnline();

        /// <summary>
        /// Writes the parameters one by one; when any was written, the save-config parameters
        /// follow in their order so that the device keeps the new configuration.
        /// </summary>
        public async Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters)
        {
            var result = await Transfer(parameters.ToList(), WriteParameter, Resources.WriteParametersError);
            var saveParameters = GetService<SaveConfigService>()?.SaveConfigParameters?.ToList();
            if (result.UpdatedParameters.Any() && saveParameters?.Any() == true)
            {
                var saved = await Transfer(saveParameters, WriteParameter, Resources.WriteParametersError);
                if (saved.FailedParameters.Any())
                    return new ReadWriteResult(new List<Parameter>(), result.UpdatedParameters.Concat(result.FailedParameters).ToList(), ReadWriteStatus.Fail, saved.Message);
            }
            return result;
        }

        /// <summary>Reads the parameters and applies the values to them.</summary>
        public Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters)
        {
            StartReading();
            return Transfer(parameters.ToList(), async parameter => parameter.UpdateValueFromDevice(await ReadParameter(parameter)), Resources.ReadParametersError);
        }

        /// <summary>The values read; a parameter that failed is left out.</summary>
        public async Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters)
        {
            StartReading();
            var result = new Dictionary<Parameter, object>();
            foreach (var parameter in parameters)
            {
                try
                {
                    result[parameter] = await ReadParameter(parameter);
                }
                catch (Exception e)
                {
                    JalmenexLogging.LogErrorException(GetType(), nameof(ReadParametersValues), parameter.Name, e);
                }
            }
            return result;
        }

        private async Task<ReadWriteResult> Transfer(IReadOnlyList<Parameter> parameters, Func<Parameter, Task> transfer, string errorMessage)
        {
            var done = new List<Parameter>();
            var failed = new List<Parameter>();
            foreach (var parameter in parameters)
            {
                try
                {
                    await transfer(parameter);
                    done.Add(parameter);
                }
                catch (Exception e)
                {
                    JalmenexLogging.LogErrorException(GetType(), nameof(Transfer), parameter.Name, e);
                    failed.Add(parameter);
                }
            }
            if (!failed.Any())
                return new ReadWriteResult(done);
            return new ReadWriteResult(done, failed, done.Any() ? ReadWriteStatus.PartialSuccess : ReadWriteStatus.Fail, errorMessage);
        }

        /// <summary>The file gives attributes no communication of their own: they stay as they are.</summary>
        public async Task<ReadWriteResult> WriteAttributes(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes) =>
            new ReadWriteResult(attributes.ToList());

        public async Task<ReadWriteResult> UpdateAttributes(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes) =>
            new ReadWriteResult(attributes.ToList());

        public async Task<Dictionary<Attribute, object>> ReadAttributesValues(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes) =>
            attributes.ToDictionary(attribute => attribute, attribute => attribute.Value);

        /// <summary>Reads every parameter of the current device again.</summary>
        public async Task<Device> RereadDevice(string password, CancellationToken cancellationToken)
        {
            if (CurrentDevice != null)
                await CurrentDevice.ReadParameters();
            return CurrentDevice;
        }

        public async Task<bool> Ping(CancellationToken cancellationToken) => await CheckIsOnline() != DeviceOnlineStatus.Offline;

        /// <summary>The first service of the given type or interface; null when there is none.</summary>
        public T GetService<T>() where T : class => _services.Values.OfType<T>().FirstOrDefault();

        public IDictionary<string, IDeviceService> GetServices() => _services;
    }
}
