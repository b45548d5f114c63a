/*
 * Base for reaching a device over Modbus. Subclasses supply the link: getting and releasing a
 * ModbusMaster, raw reads and writes, and the parameter operations. The shared code checks whether
 * the configured device is still present and runs loops that write, update and read parameters.
 * The online check compares three identification strings read from the device with Ver, Dev and
 * Id. Only when they differ does it reread the whole configuration, compare it with CurrentDevice
 * and possibly adopt a new Id. Services are kept in a dictionary keyed by interface name and found
 * through GetService.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Adjustment.CommonMxCommunication.Services;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.Services.FirmwareServices;
using CalibrationUtilityTool.CommonObject.Services;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using Modbus.Device;

namespace CommonMxCommunication.Communications
{
    /// <summary>
    /// IsReference makes DataContractSerializer keep object identity, so repeated objects and
    /// cycles are written as references. Deserialization skips the constructor, so members come
    /// only from the serialized data.
    /// </summary>
    [DataContract(IsReference = true)]
    public abstract class MxDeviceCommunication: IDeviceCommunication
    {
        /// <summary>
        /// A null algorithmParameters leaves the three algorithm fields null. Each service receives
        /// this communication and is stored under its interface's short name. GetService&lt;T&gt;
        /// builds the same key from typeof(T).Name, so callers must ask by the interface type;
        /// asking by the concrete class finds nothing.
        /// </summary>
        protected MxDeviceCommunication(byte device, string address, string groupAddresses = "", string version = "",
            AlgorithmParameters algorithmParameters = null, bool isRequestSerial = false)
        {
            ModbusAddress = device;
            Address = address;
            GroupAddresses = groupAddresses;
            Version = version;
            AlgorithmName = algorithmParameters?.Name;
            AlgorithmGroup = algorithmParameters?.Group;
            AlgorithmNumber = algorithmParameters?.Number;
            IsRequestSerial = isRequestSerial;
            
            _availableServices = new Dictionary<string, IDeviceService>
            {
                {typeof(ICalibrationContainerService).Name, new CalibrationContainerService(this)},
                {typeof(IFirmwareUpdateService).Name, new Services.FirmwareUpdateService(this)},
                {typeof(IFirmwareAutoUpdateService).Name, new Services.FirmwareAutoUpdateService(this)}
            };
        }

        [DataMember]
        public byte ModbusAddress { get; private set; }

        public string ProtocolName => Resources.MxProtocol;

        [DataMember]
        public string Address { get; private set; }

        [DataMember]
        public string Ver { get; internal set; }

        [DataMember]
        public string Dev { get; internal set; }

        /// <summary>
        /// CheckIsOnline compares this with the string read at register 61572. It overwrites Id
        /// with that string once the reread configuration matches, and IdentityHash returns Id as
        /// well.
        /// </summary>
        [DataMember]
        public string Id { get; internal set; }

        /// <summary>
        /// Optional, so serialized data written without this member still loads; the value is then
        /// null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string ProtocolVersion { get; internal set; }

        [DataMember]
        public Device CurrentDevice { get; set; }

        [DataMember]
        public string Version { get; private set; }

        [DataMember]
        public string GroupAddresses { get; private set; }

        [DataMember]
        public string AlgorithmName { get; internal set; }

        [DataMember]
        public string AlgorithmGroup { get; internal set; }

        [DataMember]
        public string AlgorithmNumber { get; internal set; }

        /// <summary>
        /// A device answering with another factory number but the same configuration is a
        /// conflict rather than the same device.
        /// </summary>
        [DataMember]
        public bool IsRequestSerial { get; private set; }

        public string IdentityHash => Id;

        public string AdditionalInfo => Address;

        [DataMember]
        public Bitmap OnlineImage { get; set; }

        [DataMember]
        public Bitmap OfflineImage { get; set; }

        public IReadOnlyDictionary<string, IDeviceService> CommunicationServices => AvailableServices;

        public IDictionary<string, IDeviceService> GetServices() => AvailableServices;

        public Task<DeviceOnlineStatus> CheckIsAutoDetected() => CheckIsOnline();

        /// <summary>
        /// Gets the master from the subclass and lets the overload below release it. Any exception,
        /// including one from GetModbusMaster, yields Offline instead of propagating.
        /// </summary>
        public async Task<DeviceOnlineStatus> CheckIsOnline()
        {
            try
            {
                var master = await GetModbusMaster();
                return await CheckIsOnline(master);
            }
            catch (Exception)
            {
                return DeviceOnlineStatus.Offline;
            }
        }

        /// <summary>
        /// The order of checks matters. A full match of the three strings returns Online without
        /// reading the configuration. Otherwise a configuration mismatch wins over a serial
        /// mismatch, and DifferentSerialNumber occurs only when the configuration matches and
        /// IsRequestSerial is set. For example, a matching configuration with a new factory number
        /// and IsRequestSerial false is Online, and Id takes the new number.
        /// </summary>
        protected async Task<DeviceOnlineStatus> CheckIsOnline(ModbusMaster master)
        {
            try
            {
                try
                {
                    // If any of these reads, the reread or the comparison throws, the outer catch
                    // turns it into Offline after the finally block has released the master.
                    var deviceFactoryNumber = await DeviceModbusConnection.GetStringFromRegister(master, ModbusAddress, 61572, 16);
                    var deviceFirmwareNumber = await DeviceModbusConnection.GetStringFromRegister(master, ModbusAddress, 61456, 16);
                    var devNumber = await DeviceModbusConnection.GetStringFromRegister(master, ModbusAddress, 61440, 16);

                    if (deviceFactoryNumber == Id && devNumber == Dev && deviceFirmwareNumber == Ver)
                    {
                        return DeviceOnlineStatus.Online;
                    }

                    // The reread uses a fresh connection on the same master and a copy made by
                    // CopyBaseCommunication. It passes the session password, or an empty one.
                    var connection = new DeviceModbusConnection(master, ModbusAddress, null);
                    var device = await connection.ReadConfigurationAsync(CopyBaseCommunication(), Password,
                                                                         CancellationToken.None);
                    // Equality here is whatever Device.Equals defines. A null CurrentDevice throws
                    // at this point, which ends as Offline.
                    var result = CurrentDevice.Equals(device);
                    if (!result)
                    {
                        return DeviceOnlineStatus.OnlineTreeMismatch;
                    }
                    if (IsRequestSerial && deviceFactoryNumber != Id)
                    {
                        return DeviceOnlineStatus.DifferentSerialNumber;
                    }
                    // Adopting the new number lets the next check take the fast path, provided Dev
                    // and Ver also match.
                    Id = deviceFactoryNumber;

                    return DeviceOnlineStatus.Online;
                }
                finally
                {
                    // Releases the master on every return and exception. Callers of this overload
                    // must therefore have obtained it with GetModbusMaster and must not release it
                    // again.
                    ReleaseModbusMaster();
                }
            }
            catch (Exception)
            {
                return DeviceOnlineStatus.Offline;
            }
        }

        /// <summary>
        /// Empty when no IPasswordService is registered or it has no session password. The
        /// constructor does not register one under that name.
        /// </summary>
        internal string Password => GetService<Configurer.CommonObjects.Services.IPasswordService>()?.CurrentSessionPassword ?? "";

        /// <summary>
        /// Two communications are equal when they reach a device the same way (same kind of link,
        /// same address), as the online check's comparison of a reread device expects.
        /// </summary>
        public override bool Equals(object obj) =>
            obj is MxDeviceCommunication other && other.GetType() == GetType() && other.Address == Address && other.ModbusAddress == ModbusAddress;

        /// <summary>
        /// Hashing only Address stays consistent with Equals, since equal communications share
        /// Address. A null Address hashes to 0.
        /// </summary>
        public override int GetHashCode() => Address?.GetHashCode() ?? 0;

        public abstract Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters);
        public abstract Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters);
        public abstract Task<Device> RereadDevice(string password, CancellationToken cancellationToken);
        public abstract Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters);
        public abstract Task<ReadWriteResult> WriteAttributes(IEnumerable<Configurer.CommonObjects.ConfigurationClasses.Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes);
        public abstract Task<ReadWriteResult> UpdateAttributes(IEnumerable<Configurer.CommonObjects.ConfigurationClasses.Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes);
        public abstract Task<Dictionary<Configurer.CommonObjects.ConfigurationClasses.Attribute, object>> ReadAttributesValues(IEnumerable<Configurer.CommonObjects.ConfigurationClasses.Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes);
        public abstract Task<bool> Ping(CancellationToken cancellationToken);
        public abstract ICommunicationSettings GetCommunicationSettings();
        public abstract Task LockConnection();
        public abstract void ReleaseConnection();
        public abstract Task WriteDataAsync(byte[] message);
        public abstract Task<byte[]> ReadDataAsync();
        public abstract Task<byte[]> ReadDataAsync(int count);
        public abstract Task<ModbusMaster> GetModbusMaster();
        public abstract void ReleaseModbusMaster();
        protected abstract MxDeviceCommunication CopyBaseCommunication();

        /// <summary>
        /// Writes parameters one by one in enumeration order. The cast to ParameterCommunication
        /// sits outside the try, so a parameter with other communication data throws out of the
        /// method.
        /// </summary>
        protected async Task<ReadWriteResult> WriteModbusParameters(ModbusMaster master, byte slaveAddress, IEnumerable<Parameter> parameters)
        {
            const string method = "WriteModbusParameters";
            var type = typeof (MxDeviceCommunication);
            var sucessful = new List<Parameter>();
            var failed = new List<Parameter>();

            var message = string.Empty;

            foreach (var parameter in parameters)
            {
                var mxParameterCom = (ParameterCommunication) parameter.CommunicationParameters;

                try
                {
                    await mxParameterCom.WriteRegistry(master, slaveAddress, parameter.Value);
                    sucessful.Add(parameter);
                    
                }
                catch (InvalidOperationException e)
                {
                    // InvalidOperationException and IOException are treated as a lost link.
                    // Everything not yet written, including this parameter, is marked failed and
                    // the loop stops.
                    JalmenexLogging.LogErrorException(type, method, parameter.Name, e, mxParameterCom.ToString());
                    failed = failed.Concat(parameters.Except(sucessful)).ToList();
                    message = Resources.WriteParamsDisconnectError;
                    break;
                }
                catch (System.IO.IOException e)
                {
                    JalmenexLogging.LogErrorException(type, method, parameter.Name, e, mxParameterCom.ToString());
                    failed = failed.Concat(parameters.Except(sucessful)).ToList();
                    message = Resources.WriteParamsDisconnectError;
                    break;
                }
                catch (TimeoutException)
                {
                    // A timeout fails only this parameter, and the loop goes on. Its message
                    // replaces any earlier one, while an unknown error's message is set only if
                    // none exists, so timeout messages take precedence.
                    failed.Add(parameter);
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

            if (!failed.Any())
            {
                return new ReadWriteResult(sucessful, "");
            }

            // A mix of written and failed parameters gives PartialSuccess; none written gives
            // Fail. For example, three parameters where only the second times out end as
            // PartialSuccess with the timeout message.
            return sucessful.Any() 
                ? new ReadWriteResult(sucessful, failed, ReadWriteStatus.PartialSuccess, message)
                : new ReadWriteResult(sucessful, failed, ReadWriteStatus.Fail, message);
        }

        /// <summary>
        /// Reads parameters one at a time and applies each value to its parameter. A disconnect
        /// stops the loop and marks the rest as failed; any other error marks only that parameter.
        /// </summary>
        protected async Task<ReadWriteResult> UpdateModbusParameters(ModbusMaster master, byte slaveAddress, IEnumerable<Parameter> parameters)
        {
            const string method = "UpdateModbusParameters";
            var type = typeof (MxDeviceCommunication);
            var updated = new List<Parameter>();
            var failed = new List<Parameter>();
            var outOfRange = new List<Parameter>();

            foreach (var parameter in parameters)
            {
                var mxParameterCom = (ParameterCommunication) parameter.CommunicationParameters;
                try
                {
                    var value = await mxParameterCom.ReadRegistry(master, slaveAddress, parameter.Value);
                    // A value outside the parameter's range still counts as updated and is listed
                    // in both outOfRange and updated.
                    if (parameter.UpdateValueFromDevice(value) == ParameterUpdateResult.OutOfRange)
                    {
                        outOfRange.Add(parameter);
                    }
                    updated.Add(parameter);
                }
                catch (Exception e) when (e is InvalidOperationException || e is System.IO.IOException)
                {
                    JalmenexLogging.LogErrorException(type, method, parameter.Name, e, mxParameterCom.ToString());
                    failed.AddRange(parameters.Except(updated));
                    break;
                }
                catch (Exception e)
                {
                    JalmenexLogging.LogErrorException(type, method, parameter.Name, e, mxParameterCom.ToString());
                    failed.Add(parameter);
                }
            }

            // Status ignores outOfRange: with no failures the result is Success even if some
            // values were out of range.
            var status = !failed.Any() ? ReadWriteStatus.Success
                : updated.Any() ? ReadWriteStatus.PartialSuccess : ReadWriteStatus.Fail;
            return new ReadWriteResult(updated, failed, outOfRange, status);
        }

        /// <summary>
        /// Reads values without applying them to the parameters. A parameter whose read throws or
        /// returns null is simply missing from the dictionary. A disconnect does not stop the loop,
        /// so each remaining parameter is still tried and logged.
        /// </summary>
        protected async Task<Dictionary<Parameter, object>> ReadModbusParametersValues(ModbusMaster master, byte slaveAddress, IEnumerable<Parameter> parameters)
        {
            const string method = "ReadModbusParametersValues";
            var type = typeof (MxDeviceCommunication);
            var result = new Dictionary<Parameter, object>();
            foreach (var parameter in parameters)
            {
                var mxParameterCom = (ParameterCommunication) parameter.CommunicationParameters;

                try
                {
                    var value = await mxParameterCom.ReadRegistry(master, slaveAddress, parameter.Value);
                    if (value != null)
                    {
                        result[parameter] = value;
                    }
                }
                catch (Exception e)
                {
                    JalmenexLogging.LogErrorException(type, method, parameter.Name, e, mxParameterCom.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Falls back to a new empty dictionary when the field is null, for example after
        /// deserializing data without services. Additions to that fallback are not kept.
        /// </summary>
        public Dictionary<string, IDeviceService> AvailableServices => _availableServices ?? new Dictionary<string, IDeviceService>();

        /// <summary>
        /// Returns null when nothing is registered under typeof(T).Name or the registered service
        /// is not a T.
        /// </summary>
        public T GetService<T>() where T: class 
        {
            IDeviceService service;
            AvailableServices.TryGetValue(typeof (T).Name, out service);
            return service as T;
        }

        [DataMember]
        protected Dictionary<string, IDeviceService> _availableServices;
    }
}
