using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Adjustment.CommonMxCommunication.Communications;
using Adjustment.CommonMxCommunication.Services;
using CalibrationUtilityTool.CommonObject;
using CalibrationUtilityTool.CommonObject.ConfigurationClasses;
using CalibrationUtilityTool.CommonObject.Communication;
using CalibrationUtilityTool.CommonObject.Services;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using Modbus.Device;

namespace CommonMxCommunication.Communications
{
    [DataContract(IsReference = true)]
    public abstract class MxDeviceCommunication: IDeviceCommunication
    {
        protected MxDeviceCommunication(byte modbusAddress, string address)
        {
            ModbusAddress = modbusAddress;
            Address = address;
            
            _availableServices = new Dictionary<string, IDeviceService>
            {
                {typeof(ICalibrationContainerService).Name, new CalibrationContainerService(this)}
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

        [DataMember]
        public string Id { get; internal set; }

        [DataMember(IsRequired = false)]
        public string ProtocolVersion { get; internal set; }

        [DataMember]
        public Device CurrentDevice { get; set; }

        /// <summary>
        /// Returns false rather than throwing when the master cannot be obtained.
        /// </summary>
        public async Task<bool> CheckIsOnline()
        {
            try
            {
                var master = await GetModbusMaster();
                return await CheckIsOnline(master);
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected async Task<bool> CheckIsOnline(ModbusMaster master)
        {
            try
            {
                try
                {
                    var deviceFactoryNumber = await DeviceModbusConnection.GetStringFromRegister(master, ModbusAddress, 61572, 16);
                    var deviceFirmwareNumber = await DeviceModbusConnection.GetStringFromRegister(master, ModbusAddress, 61456, 16);
                    var devNumber = await DeviceModbusConnection.GetStringFromRegister(master, ModbusAddress, 61440, 16);

                    // A cheap match on the three identity strings skips the full configuration
                    // read; otherwise the whole configuration is reread and compared with
                    // CurrentDevice.
                    if (deviceFactoryNumber == Id && devNumber == Dev && deviceFirmwareNumber == Ver)
                    {
                        return true;
                    }

                    // A null third argument is passed here; what it controls is not visible in
                    // this code.
                    var connection = new DeviceModbusConnection(master, ModbusAddress, null);
                    var device = await connection.ReadConfigurationAsync(CopyBaseCommunication(), Password,
                                                                         CancellationToken.None);
                    var result = CurrentDevice.Equals(device);
                    // Id is only replaced once the full configuration matches, so a device that
                    // returns a new factory number but the same configuration stays recognised.
                    if (result)
                    {
                        Id = deviceFactoryNumber;
                    }

                    return result;
                }
                finally
                {
                    ReleaseModbusMaster();
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal string Password => "";

        public abstract Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters);
        public abstract Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters);
        public abstract Task<Device> RereadDevice(string password, CancellationToken cancellationToken);
        public abstract Task<ModbusMaster> GetModbusMaster();
        public abstract void ReleaseModbusMaster();
        protected abstract MxDeviceCommunication CopyBaseCommunication();

        /// <summary>
        /// Writes parameters one at a time in order. A disconnect (InvalidOperationException or
        /// IOException) stops the loop and marks every parameter not yet written as failed. A
        /// timeout or other error marks only that parameter and goes on.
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
                // Throws InvalidCastException if a parameter carries communication settings of
                // another type; that exception is caught below and counted as an unknown error.
                var mxParameterCom = (ParameterCommunication) parameter.CommunicationParameters;

                try
                {
                    await mxParameterCom.WriteRegistry(master, slaveAddress, parameter.Value);
                    sucessful.Add(parameter);
                    
                }
                catch (InvalidOperationException e)
                {
                    JalmenexLogging.LogErrorException(type, method, parameter.Name, e, mxParameterCom.ToString());
                    // Parameters that failed before the disconnect are already in failed, and
                    // Except only removes the successful ones, so they can appear twice.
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
                    failed.Add(parameter);
                    message = Resources.WriteParamsTimeoutError;
                }
                catch (Exception)
                {
                    failed.Add(parameter);
                    // A timeout message set earlier is kept; the unknown-error text is used only
                    // when nothing more specific was recorded.
                    if (string.IsNullOrWhiteSpace(message))
                    {
                        message = Resources.WriteUnknownError;
                    }
                }
            }

            // Full success, including an empty input, returns an empty message.
            if (!failed.Any())
            {
                return new ReadWriteResult(sucessful, "");
            }

            return sucessful.Any() 
                ? new ReadWriteResult(sucessful, failed, ReadWriteStatus.PartialSucessful, message)
                : new ReadWriteResult(sucessful, failed, ReadWriteStatus.Failed, message);
        }

        /// <summary>
        /// Parameters whose read throws or returns null are left out of the result, so callers must
        /// not expect a key for every input.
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
        /// A deserialized instance may have no dictionary; an empty one is returned so lookups
        /// never hit null.
        /// </summary>
        public Dictionary<string, IDeviceService> AvailableServices => _availableServices ?? new Dictionary<string, IDeviceService>();

        /// <summary>
        /// Services are keyed by the interface type's simple name, so T must be the interface used
        /// at registration, such as ICalibrationContainerService.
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
