/*
 * Talks Modbus RTU to one device over a serial port whose settings are kept as serialized fields.
 * WriteParameters, ReadParametersValues, UpdateParameters and RereadDevice share one sequence:
 * borrow a connection from CommunicationPool, build an RTU master on its transport, confirm
 * through CheckIsOnline that the expected device answers, run the base-class Modbus helper, and
 * return the connection in a finally block. Ping instead retries within a three-minute budget,
 * first to get the port and then to read a non-empty device name. GetModbusMaster or
 * LockConnection keep a held connection in _comCommunication, which the raw read and write methods
 * use until ReleaseModbusMaster or ReleaseConnection returns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;
using System.IO.Ports;
using System.Timers;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.ProjectClasses;
using CommonMxCommunication.Communications;
using Adjustment.CommunicationManager;
using CommonMxCommunication;
using DevExpress.Mvvm.Native;
using Timer = System.Timers.Timer;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace MxCommunicationRS.Communications
{
    /// <summary>
    /// IsReference keeps object identity when the serializer meets the same instance more than
    /// once; only the DataMember fields, the port settings, are stored, so a held connection is not
    /// serialized.
    /// </summary>
    [DataContract(IsReference = true)]
    public class MxRsDeviceCommunication : MxDeviceCommunication
    {
        /// <summary>
        /// These five settings are passed together, in this order, to every
        /// CommunicationPool.GetSerialPortConnection call and to the copy made by
        /// CopyBaseCommunication.
        /// </summary>
        [DataMember]
        private int _baudRate;

        [DataMember]
        private Parity _parity;

        [DataMember]
        private int _dataBits;

        [DataMember]
        private StopBits _stopBits;

        [DataMember]
        private string _serialPort;

        /// <summary>
        /// Three minutes, measured by PingTimer, covering both getting the port and getting an
        /// answer in Ping.
        /// </summary>
        private const int PingTimeoutMSec = 180000;

        /// <summary>
        /// Pause between Ping attempts, so one Ping makes at most about 180 / 10 = 18 tries across
        /// both phases.
        /// </summary>
        private const int PingIntervalSec = 10;

        /// <summary>
        /// Start of the holding registers Ping reads as the device name, 16 registers long.
        /// </summary>
        private const int DeviceNameRegistry = 0xF000;

        /// <summary>
        /// Connection held between GetModbusMaster or LockConnection and the matching release; the
        /// raw data methods read and write through it.
        /// </summary>
        private SerialConnection _comCommunication;

        private Timer PingTimer { get; set; }

        /// <summary>
        /// Set by OnTimedEvent when PingTimer fires; both Ping loops stop on it.
        /// </summary>
        private bool IsPingExpired { get; set; }

        public override ICommunicationSettings GetCommunicationSettings()
        {
            // The address is turned back into text, so a device at Modbus address 5 reports
            // Address "5".
            return new SerialCommunicationSettings
            {
                StopBits = _stopBits,
                Address = ModbusAddress.ToString(),
                BaudRate = _baudRate,
                DataBits = _dataBits,
                Parity = _parity,
                Port = _serialPort
            };
        }

        public override async Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters)
        {
            try
            {
                // The pool lookup is keyed by these port settings; if it throws, the outer catch
                // turns the failure into DeviceOfflineException.
                SerialConnection comCommunication = CommunicationPool.GetSerialPortConnection(_serialPort, _baudRate, _parity, _dataBits, _stopBits);
                try
                {
                    var master = ModbusSerialMaster.CreateRtu(comCommunication.Transport);
                    // Only the read timeout is set here; GetModbusMaster also sets the write
                    // timeout.
                    master.Transport.ReadTimeout = DeviceModbusConnection.ModbusReadTimeout;

                    // The device is checked before anything is written, so no write goes to a
                    // device reporting another serial number or a tree mismatch.
                    var isOnline = await CheckIsOnline(master);
                    if (isOnline == DeviceOnlineStatus.DifferentSerialNumber)
                    {
                        throw new DeviceConflictException(Address, CurrentDevice.Id, isRequestSerial: true);
                    }
                    if (isOnline == DeviceOnlineStatus.OnlineTreeMismatch)
                    {
                        throw new DeviceConflictException(Address, CurrentDevice.Id, isRequestSerial: false);
                    }
                    if (isOnline != DeviceOnlineStatus.Online)
                    {
                        throw new DeviceOfflineException(Address);
                    }

                    var result = await WriteModbusParameters(master, ModbusAddress, parameters);
                    return result;
                }
                finally
                {
                    // Runs on success and on every exception, including the conflict and offline
                    // ones thrown above, so the port is back in the pool before the outer handlers
                    // run.
                    CommunicationPool.ReleaseConnection(comCommunication);
                }
            }
            catch (DeviceConflictException)
            {
                // Conflicts are rethrown unchanged so callers can tell them apart; without this
                // clause the general catch below would report them as offline.
                throw;
            }
            catch (Exception)
            {
                // Any other failure, from opening the port to a Modbus timeout, surfaces as
                // DeviceOfflineException for this address.
                throw new DeviceOfflineException(Address);
            }
        }

        /// <summary>
        /// Same borrow, check and release sequence as WriteParameters, returning the values found
        /// by ReadModbusParametersValues.
        /// </summary>
        public override async Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters)
        {
            try
            {
                SerialConnection comCommunication = CommunicationPool.GetSerialPortConnection(_serialPort, _baudRate, _parity, _dataBits, _stopBits);
                try
                {
                    var master = ModbusSerialMaster.CreateRtu(comCommunication.Transport);
                    master.Transport.ReadTimeout = DeviceModbusConnection.ModbusReadTimeout;
                    var isOnline = await CheckIsOnline(master);
                    if (isOnline == DeviceOnlineStatus.DifferentSerialNumber)
                    {
                        throw new DeviceConflictException(Address, CurrentDevice.Id, isRequestSerial: true);
                    }
                    if (isOnline == DeviceOnlineStatus.OnlineTreeMismatch)
                    {
                        throw new DeviceConflictException(Address, CurrentDevice.Id, isRequestSerial: false);
                    }
                    if (isOnline != DeviceOnlineStatus.Online)
                    {
                        throw new DeviceOfflineException(Address);
                    }

                    return await ReadModbusParametersValues(master, ModbusAddress, parameters);
                }
                finally
                {
                    CommunicationPool.ReleaseConnection(comCommunication);
                }
            }
            catch (DeviceConflictException)
            {
                throw;
            }
            catch (Exception)
            {
                throw new DeviceOfflineException(Address);
            }
        }

        /// <summary>
        /// The three attribute methods throw NotSupportedException directly when called instead of
        /// returning a faulted task.
        /// </summary>
        public override Task<ReadWriteResult> WriteAttributes(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes)
        {
            throw new NotSupportedException();
        }

        public override Task<ReadWriteResult> UpdateAttributes(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes)
        {
            throw new NotSupportedException();
        }

        public override Task<Dictionary<Attribute, object>> ReadAttributesValues(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The password and cancellation token reach only FindConfigurationAsync; CheckIsOnline is
        /// not given the token.
        /// </summary>
        public override async Task<Device> RereadDevice(string password, CancellationToken cancellationToken)
        {
            try
            {
                SerialConnection comCommunication = CommunicationPool.GetSerialPortConnection(_serialPort, _baudRate, _parity, _dataBits, _stopBits);
                try
                {
                    var master = ModbusSerialMaster.CreateRtu(comCommunication.Transport);
                    master.Transport.ReadTimeout = DeviceModbusConnection.ModbusReadTimeout;
                    var isOnline = await CheckIsOnline(master);
                    if (isOnline == DeviceOnlineStatus.DifferentSerialNumber)
                    {
                        throw new DeviceConflictException(Address, CurrentDevice.Id, isRequestSerial: true);
                    }
                    if (isOnline == DeviceOnlineStatus.OnlineTreeMismatch)
                    {
                        throw new DeviceConflictException(Address, CurrentDevice.Id, isRequestSerial: false);
                    }
                    if (isOnline != DeviceOnlineStatus.Online)
                    {
                        throw new DeviceOfflineException(Address);
                    }

                    // The configuration search works on the already checked master and gets a new,
                    // empty AdditionalStatus list on each call.
                    var dmc = new DeviceModbusConnection(master, ModbusAddress);
                    return await dmc.FindConfigurationAsync(this, password, new List<AdditionalStatus>(), cancellationToken);
                }
                finally
                {
                    CommunicationPool.ReleaseConnection(comCommunication);
                }
            }
            catch (DeviceConflictException)
            {
                throw;
            }
            catch (Exception)
            {
                throw new DeviceOfflineException(Address);
            }
        }

        /// <summary>
        /// Returns true only when the device-name registers yield text; timer expiry, cancellation
        /// or any other exception gives false.
        /// </summary>
        public override async Task<bool> Ping(CancellationToken cancellationToken)
        {
            // A new timer replaces PingTimer on each call; AutoReset is true, but OnTimedEvent
            // stops it on the first tick.
            PingTimer = new Timer(PingTimeoutMSec) {AutoReset = true};
            SerialConnection comCommunication = null;
            try
            {
                PingTimer.Start();
                PingTimer.Elapsed += OnTimedEvent;
                // Cleared on each call so an expiry from an earlier Ping does not end this one at
                // once.
                IsPingExpired = false;
                do
                {
                    try
                    {
                        // Failures are logged and retried; comCommunication stays null, so the
                        // loop continues.
                        comCommunication = CommunicationPool.GetSerialPortConnection(_serialPort, _baudRate, _parity, _dataBits, _stopBits);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                    // This delay also runs after the port was obtained, so the first name read
                    // comes ten seconds later.
                    await Task.Delay(TimeSpan.FromSeconds(PingIntervalSec), cancellationToken);
                } while (comCommunication == null && !IsPingExpired);

                if (comCommunication != null)
                {
                    var master = ModbusSerialMaster.CreateRtu(comCommunication.Transport);
                    master.Transport.ReadTimeout = DeviceModbusConnection.ModbusReadTimeout;

                    while (!IsPingExpired)
                    {
                        // 16 registers give 32 bytes of name text; a failed read yields an empty
                        // string and is retried rather than ending Ping.
                        var deviceName = await GetStringFromRegister(master, ModbusAddress, DeviceNameRegistry, 16);
                        if (!string.IsNullOrEmpty(deviceName))
                        {
                            PingTimer.Stop();
                            return true;
                        }
                        await Task.Delay(TimeSpan.FromSeconds(PingIntervalSec), cancellationToken);
                    }
                }
            }
            catch (Exception)
            {
                // Cancellation lands here because Task.Delay throws when the token is cancelled.
                return false;
            }
            finally
            {
                // The port is handed back to the pool like in every other operation.
                CommunicationPool.ReleaseConnection(comCommunication);
            }
            // Reached when the timer expired in either phase without a name being read.
            return false;
        }

        /// <summary>
        /// Each register becomes two bytes in BitConverter's machine byte order, every zero byte is
        /// dropped wherever it sits, the rest decode with code page 1251, and trailing whitespace
        /// is trimmed; on a little-endian machine register 0x4241 gives bytes 0x41, 0x42. Any
        /// exception returns an empty string, which Ping treats as no answer.
        /// </summary>
        private async Task<string> GetStringFromRegister(ModbusMaster master, byte address, ushort regStart, ushort length)
        {
            try
            {
                var registers = await master.ReadHoldingRegistersAsync(address, regStart, length);
                return Encoding.GetEncoding(1251).GetString(registers.SelectMany(BitConverter.GetBytes).Where(b => b != 0).ToArray()).TrimEnd();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Raised on a thread-pool thread by System.Timers; it stops the timer and sets the flag
        /// that both Ping loops check.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            PingTimer.Stop();
            IsPingExpired = true;
        }


        /// <summary>
        /// Same guarded sequence as WriteParameters, delegating to UpdateModbusParameters.
        /// </summary>
        public override async Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters)
        {
            try
            {
                SerialConnection comCommunication = CommunicationPool.GetSerialPortConnection(_serialPort, _baudRate, _parity, _dataBits, _stopBits);
                try
                {
                    var master = ModbusSerialMaster.CreateRtu(comCommunication.Transport);
                    master.Transport.ReadTimeout = DeviceModbusConnection.ModbusReadTimeout;
                    var isOnline = await CheckIsOnline(master);
                    if (isOnline == DeviceOnlineStatus.DifferentSerialNumber)
                    {
                        throw new DeviceConflictException(Address, CurrentDevice.Id, isRequestSerial: true);
                    }
                    if (isOnline == DeviceOnlineStatus.OnlineTreeMismatch)
                    {
                        throw new DeviceConflictException(Address, CurrentDevice.Id, isRequestSerial: false);
                    }
                    if (isOnline != DeviceOnlineStatus.Online)
                    {
                        throw new DeviceOfflineException(Address);
                    }

                    var result = await UpdateModbusParameters(master, ModbusAddress, parameters);
                    return result;
                }
                finally
                {
                    CommunicationPool.ReleaseConnection(comCommunication);
                }
            }
            catch (DeviceConflictException)
            {
                throw;
            }
            catch (Exception)
            {
                throw new DeviceOfflineException(Address);
            }
        }

        /// <summary>
        /// Unlike the other operations, the connection is kept in _comCommunication and not
        /// released here, so the caller must call ReleaseModbusMaster when done. The pool call runs
        /// through Task.Run so a blocking port acquisition does not hold the caller's thread.
        /// </summary>
        public override async Task<ModbusMaster> GetModbusMaster()
        {
            try
            {
                _comCommunication = await Task.Run(() => CommunicationPool.GetSerialPortConnection(_serialPort, _baudRate, _parity, _dataBits, _stopBits));
            }
            catch (Exception)
            {
                throw new DeviceOfflineException(Address);
            }

            // Both the read and write timeouts use ModbusReadTimeout.
            var master = ModbusSerialMaster.CreateRtu(_comCommunication.Transport);
            master.Transport.ReadTimeout = DeviceModbusConnection.ModbusReadTimeout;
            master.Transport.WriteTimeout = DeviceModbusConnection.ModbusReadTimeout;

            return master;
        }

        /// <summary>
        /// Once the field is cleared, WriteDataAsync and ReadDataAsync can no longer reach the
        /// released connection.
        /// </summary>
        public override void ReleaseModbusMaster()
        {
            CommunicationPool.ReleaseConnection(_comCommunication);
            _comCommunication = null;
        }

        #region Constructors

        /// <summary>
        /// byte.Parse needs the address as a decimal 0 to 255, so "256" or "A1" throws; the display
        /// name joins address and port, so "5" and "COM3" give "5 (COM3)".
        /// </summary>
        public MxRsDeviceCommunication(string address, int baudRate, Parity parity, int dataBits, StopBits stopBits, string serialPort, string version = "", AlgorithmParameters algorithmParameters = null)
            :base(byte.Parse(address), address + " (" + serialPort + ")", "", version, algorithmParameters, true)
        {
            _baudRate = baudRate;
            _parity = parity;
            _dataBits = dataBits;
            _stopBits = stopBits;
            _serialPort = serialPort;
        }

        /// <summary>
        /// Copies the services, then points each service that needs a communication, and the
        /// firmware service's file updater if it needs one, at this instance.
        /// </summary>
        public MxRsDeviceCommunication(IReadOnlyDictionary<string, IDeviceService> services, 
            string address, int baudRate, Parity parity, int dataBits, StopBits stopBits, string serialPort, 
            string version = "", AlgorithmParameters algorithmParameters = null) :
            this(address, baudRate, parity, dataBits, stopBits, serialPort, version, algorithmParameters)
        {
            // The copy means later changes to the caller's dictionary do not affect this instance.
            _availableServices = services.Select(kvp => kvp).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            _availableServices.Values.OfType<CommonMxCommunication.Services.ICommunicationRequiredService>().ForEach(com => com.Communication = this);
            // The file updater is reached through the firmware service, so the OfType pass above
            // does not cover it unless it is also among the registered values.
            var fileUpdateService = _availableServices.Values.FirstOrDefault(service => service is Configurer.CommonObjects.Services.IFirmwareUpdateService) as Configurer.CommonObjects.Services.IFirmwareUpdateService;
            if (fileUpdateService != null)
            {
                var communicativeFileUpdateService =
                    fileUpdateService.FileFirmwareUpdate as CommonMxCommunication.Services.ICommunicationRequiredService;
                if (communicativeFileUpdateService != null)
                {
                    communicativeFileUpdateService.Communication = this;
                }
            }
        }

        #endregion

        /// <summary>
        /// The copy keeps the address and port settings but gets the default version and algorithm
        /// parameters and no services.
        /// </summary>
        protected override MxDeviceCommunication CopyBaseCommunication()
        {
            return new MxRsDeviceCommunication(ModbusAddress.ToString(), _baudRate, _parity, _dataBits, _stopBits, _serialPort);
        }

        /// <summary>
        /// These three raw I/O methods use _comCommunication, so LockConnection or GetModbusMaster
        /// must have run first.
        /// </summary>
        public override async Task WriteDataAsync(byte[] message)
        {
            await _comCommunication.WriteDataAsync(message);
        }

        public override async Task<byte[]> ReadDataAsync()
        {
            return await _comCommunication.ReadDataAsync();
        }

        public override async Task<byte[]> ReadDataAsync(int count)
        {
            return await _comCommunication.ReadDataAsync(count);
        }

        /// <summary>
        /// The connection is acquired synchronously and the returned task is already complete; it
        /// stays held until ReleaseConnection.
        /// </summary>
        public override Task LockConnection()
        {
            try
            {
                _comCommunication = CommunicationPool.GetSerialPortConnection(_serialPort, _baudRate, _parity, _dataBits, _stopBits);
                return Task.CompletedTask;
            }
            catch (DeviceConflictException)
            {
                throw;
            }
            catch (Exception)
            {
                throw new DeviceOfflineException(Address);
            }
        }

        /// <summary>
        /// Returns the connection to the pool but leaves _comCommunication set, unlike
        /// ReleaseModbusMaster.
        /// </summary>
        public override void ReleaseConnection()
        {
            CommunicationPool.ReleaseConnection(_comCommunication);
        }
    }
}
