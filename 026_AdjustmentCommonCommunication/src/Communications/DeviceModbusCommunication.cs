/*
 * Serves as the base for Modbus device links. Subclasses supply the transport, the settings and
 * the online check. They pass a Modbus master and a slave address to two shared helpers, which
 * write or read a batch of parameters one at a time through each parameter's Modbus communication
 * object. Reading feeds UpdateParameters, which pushes values into the parameters and sorts them
 * into updated and failed by whether a value came back. A subclass's online check fills Ver, Dev
 * and Id through SetDevInfoAttr, and Version and IdentityHash expose them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Adjustment.ModbusConfigurations.Communications;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using Modbus.Device;

namespace Adjustment.CommonCommunication.Communications
{
    /// <summary>
    /// Only members marked DataMember take part in data contract serialization, so a deserialized
    /// instance has no protocol name, version, device name, id or images until they are set again.
    /// </summary>
    [DataContract]
    public abstract class DeviceModbusCommunication : IDeviceCommunication
    {
        /// <summary>
        /// Keyed by the service type's simple name, which GetService relies on. It can be null when
        /// the instance comes from serialized data, because data contract deserialization runs no
        /// constructor, so read it through AvailableServices.
        /// </summary>
        [DataMember]
        private Dictionary<string, IDeviceService> _availableServices;

        [DataMember]
        public byte ModbusAddress { get; private set; }

        public string ProtocolName { get; protected set; }

        [DataMember]
        public string Address { get; private set; }

        public string Ver { get; protected set; }

        public string Dev { get; protected set; }

        public string Id { get; protected set; }

        [DataMember]
        public Device CurrentDevice { get; set; }

        /// <summary>
        /// Writes the parameters in order. An InvalidOperationException or IOException is treated
        /// as a lost link and stops the loop, while a timeout or any other error fails only that
        /// parameter and the loop goes on. Example: A is written, B times out and C is written,
        /// which gives PartialSuccess with the timeout message and failed = [B].
        /// </summary>
        protected async Task<ReadWriteResult> WriteModbusParameters(ModbusMaster master, byte slaveAddress, IEnumerable<Parameter> parameters)
        {
            Type classType = typeof(DeviceModbusCommunication);
            const string method = nameof(WriteModbusParameters);

            var sucessful = new List<Parameter>();
            var failed = new List<Parameter>();
            var message = string.Empty;

            foreach (var parameter in parameters)
            {
                // This cast sits outside the try, so a parameter whose communication object is not
                // a ModbusParameterCommunication throws InvalidCastException out of the whole
                // batch.
                var mxParameterCom = (ModbusParameterCommunication)parameter.CommunicationParameters;

                try
                {
                    await mxParameterCom.WriteData(master, slaveAddress, parameter.Value);
                    sucessful.Add(parameter);
                }
                catch (InvalidOperationException ioe)
                {
                    JalmenexLogging.LogErrorException(classType, method, parameter.Name, ioe, mxParameterCom.ToString());
                    // Adds every parameter not in the successful list, the current one and those
                    // not yet tried included, so the caller sees them as failed rather than
                    // missing.
                    failed = failed.Concat(parameters.Except(sucessful)).ToList();
                    message = Resources.WriteParamsDisconnectError;
                    break;
                }
                catch (IOException ioe)
                {
                    JalmenexLogging.LogErrorException(classType, method, parameter.Name, ioe, mxParameterCom.ToString());
                    failed = failed.Concat(parameters.Except(sucessful)).ToList();
                    message = Resources.WriteParamsDisconnectError;
                    break;
                }
                catch (TimeoutException)
                {
                    failed.Add(parameter);
                    // A timeout message overwrites any earlier one, while an unknown error sets
                    // the message only when none is set yet, so a timeout message wins over an
                    // unknown-error message whatever the order.
                    message = Resources.WriteParamsTimeoutError;
                }
                catch (Exception)
                {
                    failed.Add(parameter);
                    if (string.IsNullOrWhiteSpace(message))
                    {
                        message = Resources.WriteUnknownError;
                    }
                }
            }
            // With no failures, including an empty input, the result is plain success. Otherwise
            // any success gives PartialSuccess and none gives Fail.
            if (!failed.Any())
            {
                return new ReadWriteResult(sucessful);
            }
            return sucessful.Any() ? new ReadWriteResult(sucessful, failed, ReadWriteStatus.PartialSuccess, message) : new ReadWriteResult(sucessful, failed, ReadWriteStatus.Fail, message);
        }

        /// <summary>
        /// Reads each parameter in turn. A null value or any exception leaves that parameter out of
        /// the dictionary, and reading continues with the next one. Callers tell failures by
        /// missing keys, as UpdateParameters does. A parameter given twice keeps the last value
        /// read.
        /// </summary>
        protected async Task<Dictionary<Parameter, object>> ReadModbusParametersValues(ModbusMaster master, byte slaveAddress, IEnumerable<Parameter> parameters)
        {
            var result = new Dictionary<Parameter, object>();
            foreach (var parameter in parameters)
            {
                try
                {
                    var value = await ((ModbusParameterCommunication)parameter.CommunicationParameters).ReadData(master, slaveAddress, parameter.Value);
                    if (value != null)
                    {
                        result[parameter] = value;
                    }
                }
                catch (Exception e)
                {
                    JalmenexLogging.LogErrorException(typeof(DeviceModbusCommunication), nameof(ReadModbusParametersValues), parameter.Name, e, "");
                }
            }

            return result;
        }


        /// <summary>
        /// Copies the services into a new dictionary, so later changes to the caller's dictionary
        /// do not reach this instance. A null services argument throws ArgumentNullException from
        /// ToDictionary.
        /// </summary>
        protected DeviceModbusCommunication(string address, byte modbusAddress, IReadOnlyDictionary<string, IDeviceService> services)
        {
            ModbusAddress = modbusAddress;
            Address = address;
            _availableServices = services.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        /// <summary>
        /// When the field is null, each call returns a new empty dictionary, so entries added to
        /// that fallback are not kept.
        /// </summary>
        public Dictionary<string, IDeviceService> AvailableServices => _availableServices ?? new Dictionary<string, IDeviceService>();

        public abstract Task<DeviceOnlineStatus> CheckIsOnline();

        public abstract ICommunicationSettings GetCommunicationSettings();

        /// <summary>
        /// Ver and Id stay null until something sets them, for example a successful online check
        /// through SetDevInfoAttr.
        /// </summary>
        public string Version => Ver;

        public string IdentityHash => Id;

        public string AdditionalInfo { get; protected set; } = string.Empty;

        public Bitmap OnlineImage { get; set; }

        public Bitmap OfflineImage { get; set; }

        public Task<DeviceOnlineStatus> CheckIsAutoDetected() => CheckIsOnline();

        /// <summary>
        /// Reads the parameters' values from the device into the parameters; a parameter that could
        /// not be read is reported as failed.
        /// </summary>
        public async Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters)
        {
            var paramList = parameters.ToList();
            var values = await ReadParametersValues(paramList);
            foreach (var value in values)
                value.Key.UpdateValueFromDevice(value.Value);
            // The sorting relies on ReadParametersValues leaving out every parameter it could not
            // read. Example: four parameters with three values returned gives three updated, one
            // failed and PartialSuccess.
            var updated = paramList.Where(values.ContainsKey).ToList();
            var failed = paramList.Where(parameter => !values.ContainsKey(parameter)).ToList();
            return new ReadWriteResult(updated, failed,
                failed.Count == 0 ? ReadWriteStatus.Success : updated.Count == 0 ? ReadWriteStatus.Fail : ReadWriteStatus.PartialSuccess);
        }

        /// <summary>
        /// Returns true only when CheckIsOnline reports Online. The token is not passed on to the
        /// check.
        /// </summary>
        public async Task<bool> Ping(CancellationToken cancellationToken) => await CheckIsOnline() == DeviceOnlineStatus.Online;

        public IDictionary<string, IDeviceService> GetServices() => AvailableServices;

        /// <summary>
        /// A calibrated device is reached through its parameters only; it has no attributes and no
        /// device tree to read again.
        /// </summary>
        public Task<ReadWriteResult> WriteAttributes(IEnumerable<Configurer.CommonObjects.ConfigurationClasses.Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes) => throw new NotSupportedException();

        /// <summary>
        /// These expression-bodied members are not async, so the exception is thrown at the call
        /// itself, not when a task is awaited.
        /// </summary>
        public Task<ReadWriteResult> UpdateAttributes(IEnumerable<Configurer.CommonObjects.ConfigurationClasses.Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes) => throw new NotSupportedException();

        public Task<Dictionary<Configurer.CommonObjects.ConfigurationClasses.Attribute, object>> ReadAttributesValues(IEnumerable<Configurer.CommonObjects.ConfigurationClasses.Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes) => throw new NotSupportedException();

        public Task<Device> RereadDevice(string password, CancellationToken cancellationToken) => throw new NotSupportedException();

        public abstract Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters);

        public abstract Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters);

        /// <summary>
        /// Looks up by typeof(T).Name, the simple type name, so service types with the same name in
        /// different namespaces share one key. A missing entry, or an entry of another type, gives
        /// null.
        /// </summary>
        public T GetService<T>() where T : class
        {
            IDeviceService service;
            AvailableServices.TryGetValue(typeof(T).Name, out service);
            return service as T;
        }

        /// <summary>
        /// The names are the online-check parameters' names (device name, version, factory id);
        /// matching ignores case; unknown names are ignored. The value must be a string or null, or
        /// the cast throws.
        /// </summary>
        protected void SetDevInfoAttr(string name, object value)
        {
            // The names are compared against localized resource strings, so a parameter's name
            // must match the current resource value for its field to be set.
            if (string.Equals(name, Resources.ConfigurationProtocol_DeviceNameParameterName, StringComparison.OrdinalIgnoreCase))
            {
                Dev = (string)value;
            }
            else if (string.Equals(name, Resources.ConfigurationProtocol_DeviceVersionParameterName, StringComparison.OrdinalIgnoreCase))
            {
                Ver = (string)value;
            }
            else if (string.Equals(name, Resources.ConfigurationProtocol_DeviceFactoryIdParameterName, StringComparison.OrdinalIgnoreCase))
            {
                Id = (string)value;
            }
        }
    }
}
