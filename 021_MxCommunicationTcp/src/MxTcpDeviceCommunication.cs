/*
 * Talks Modbus TCP to one device. Its IP address and port are kept as strings and serialized with
 * the object. Parameter reads, writes, updates and rereads all go through OnCheckedDevice, which
 * borrows a pooled connection, confirms the device, runs the request and returns the connection.
 * Ping polls the device's name register until it gets an answer or times out. GetModbusMaster and
 * ReleaseModbusMaster hand out a connection that the caller holds between the two calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Adjustment.CommunicationManager;
using CommonMxCommunication;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.ProjectClasses;
using Modbus.Device;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace MxCommunicationTcp
{
    /// <summary>
    /// Modbus TCP variant of the device communication; the device answers at unit 1 on "ip:port".
    /// Each operation takes a pooled connection, checks that the device answering is the expected
    /// one and releases the connection; a serial-number or configuration mismatch is a
    /// DeviceConflictException, any other failure a DeviceOfflineException.
    /// </summary>
    [DataContract(IsReference = true)]
    public class MxTcpDeviceCommunication : MxDeviceCommunication
    {
        private const byte SlaveAddress = 1;
        private const int PingIntervalSec = 10;
        private const int PingTimeoutSec = 180;
        private const ushort DeviceNameRegistry = 0xF000;

        [DataMember]
        private string _ipAddress;

        [DataMember]
        private string _ipPort;

        /// <summary>
        /// Set only by GetModbusMaster and cleared by ReleaseModbusMaster. It has no DataMember, so
        /// it is never serialized.
        /// </summary>
        private TcpConnection _tcpConnection;

        /// <summary>
        /// The base receives SlaveAddress and the endpoint text formed by joining address and port
        /// with a colon.
        /// </summary>
        public MxTcpDeviceCommunication(string ipAddress, string ipPort, string version = "", AlgorithmParameters algorithmParameters = null)
            : base(SlaveAddress, ipAddress + ":" + ipPort, "", version, algorithmParameters)
        {
            _ipAddress = ipAddress;
            _ipPort = ipPort;
        }

        public MxTcpDeviceCommunication(string ipAddress, string ipPort, IReadOnlyDictionary<string, IDeviceService> services,
            string version = "", AlgorithmParameters algorithmParameters = null)
            : this(ipAddress, ipPort, version, algorithmParameters)
        {
            // Keeps its own copy of the dictionary, then gives every service that needs a
            // communication a back-reference to this instance.
            _availableServices = services.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            foreach (var service in _availableServices.Values.OfType<CommonMxCommunication.Services.ICommunicationRequiredService>())
            {
                service.Communication = this;
            }
        }

        public override ICommunicationSettings GetCommunicationSettings()
        {
            return new TcpCommunicationSettings { IpAddress = _ipAddress, IpPort = _ipPort };
        }

        /// <summary>
        /// Parsing the stored address and port and taking the pooled connection happen inside the
        /// outer try, so their failures also surface as DeviceOfflineException.
        /// </summary>
        private async Task<T> OnCheckedDevice<T>(Func<ModbusMaster, Task<T>> action)
        {
            try
            {
                var connection = await CommunicationPool.GetTcpConnection(IPAddress.Parse(_ipAddress), int.Parse(_ipPort));
                try
                {
                    var master = ModbusIpMaster.CreateIp(connection.Transport);
                    master.Transport.ReadTimeout = DeviceModbusConnection.ModbusReadTimeout;
                    master.Transport.WriteTimeout = DeviceModbusConnection.ModbusWriteTimeout;
                    // The action runs only after CheckIsOnline reports Online. A different serial
                    // number and a tree mismatch are both conflicts, differing only in
                    // isRequestSerial, and every other status counts as offline.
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

                    return await action(master);
                }
                finally
                {
                    // This runs after the awaited action completes, so the connection stays
                    // borrowed for the whole request and is returned even when the check or the
                    // action throws.
                    CommunicationPool.ReleaseConnection(connection);
                }
            }
            catch (DeviceConflictException)
            {
                // Conflicts pass through unchanged; the general catch after this one would
                // otherwise turn them into DeviceOfflineException.
                throw;
            }
            catch (Exception)
            {
                // Every other failure is replaced with a DeviceOfflineException for the same
                // address, including one thrown by the action itself, such as a cancellation
                // during RereadDevice.
                throw new DeviceOfflineException(Address);
            }
        }

        public override Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters)
        {
            // Like the read, update and reread below, it differs only in the ModbusAddress-based
            // call passed to OnCheckedDevice.
            return OnCheckedDevice(master => WriteModbusParameters(master, ModbusAddress, parameters));
        }

        public override Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters)
        {
            return OnCheckedDevice(master => ReadModbusParametersValues(master, ModbusAddress, parameters));
        }

        public override Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters)
        {
            return OnCheckedDevice(master => UpdateModbusParameters(master, ModbusAddress, parameters));
        }

        public override Task<Device> RereadDevice(string password, CancellationToken cancellationToken)
        {
            // Reads the whole configuration again on the checked master, with a fresh status list
            // and the caller's password and token.
            return OnCheckedDevice(master => new DeviceModbusConnection(master, ModbusAddress)
                .FindConfigurationAsync(this, password, new List<AdditionalStatus>(), cancellationToken));
        }

        public override Task<ReadWriteResult> WriteAttributes(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes)
        {
            // The method is not async, so the exception is thrown directly to the caller rather
            // than returned as a faulted task; the same holds for the other unsupported members.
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
        /// Asks the device for its name every PingIntervalSec until it answers, for at most
        /// PingTimeoutSec; cancellation and expiry give false.
        /// </summary>
        public override async Task<bool> Ping(CancellationToken cancellationToken)
        {
            // With a 10 second interval and a 180 second limit, attempts that fail at once start
            // at about 0, 10, …, 170 seconds: roughly 18 tries before Ping returns false.
            var expiry = DateTime.Now.AddSeconds(PingTimeoutSec);
            try
            {
                // Expiry is checked only before each attempt, so an attempt or delay already under
                // way can run past it.
                while (DateTime.Now < expiry)
                {
                    try
                    {
                        var connection = await CommunicationPool.GetTcpConnection(IPAddress.Parse(_ipAddress), int.Parse(_ipPort));
                        try
                        {
                            var master = ModbusIpMaster.CreateIp(connection.Transport);
                            master.Transport.ReadTimeout = DeviceModbusConnection.ModbusReadTimeout;
                            // Any non-empty string read with length argument 16 counts as an
                            // answer; its content is not compared with the expected device, and no
                            // online check is made.
                            if (!string.IsNullOrEmpty(await DeviceModbusConnection.GetStringFromRegister(master, ModbusAddress, DeviceNameRegistry, 16)))
                            {
                                return true;
                            }
                        }
                        finally
                        {
                            // The connection is returned before the delay, so it is not held while
                            // waiting for the next try.
                            CommunicationPool.ReleaseConnection(connection);
                        }
                    }
                    catch (Exception e) when (!(e is OperationCanceledException))
                    {
                    }
                    // Failed attempts are swallowed, except cancellation, which the filter passes
                    // to the outer catch. The delay also observes the token, so cancelling ends
                    // Ping with false.
                    await Task.Delay(TimeSpan.FromSeconds(PingIntervalSec), cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
            }
            return false;
        }

        public override async Task<ModbusMaster> GetModbusMaster()
        {
            try
            {
                // The connection is kept in the field so ReleaseModbusMaster can return it. Only
                // the pool call is wrapped: its failures become DeviceOfflineException, while a
                // failure in the lines after it is thrown as it is.
                _tcpConnection = await CommunicationPool.GetTcpConnection(IPAddress.Parse(_ipAddress), int.Parse(_ipPort));
            }
            catch (Exception)
            {
                throw new DeviceOfflineException(Address);
            }

            // This uses the same timeouts as OnCheckedDevice, but the device is not checked before
            // the master is handed out.
            var master = ModbusIpMaster.CreateIp(_tcpConnection.Transport);
            master.Transport.ReadTimeout = DeviceModbusConnection.ModbusReadTimeout;
            master.Transport.WriteTimeout = DeviceModbusConnection.ModbusWriteTimeout;
            return master;
        }

        public override void ReleaseModbusMaster()
        {
            // Each GetModbusMaster needs exactly one matching call here. The field holds one
            // connection at a time, so a second GetModbusMaster before this replaces the stored
            // one.
            CommunicationPool.ReleaseConnection(_tcpConnection);
            _tcpConnection = null;
        }

        protected override MxDeviceCommunication CopyBaseCommunication()
        {
            // The copy carries only address and port; version and algorithm parameters take the
            // constructor defaults, and no services are attached.
            return new MxTcpDeviceCommunication(_ipAddress, _ipPort);
        }

        /// <summary>
        /// Raw byte I/O is the serial line's (MxRsDeviceCommunication); a TCP link has none.
        /// </summary>
        public override Task LockConnection()
        {
            throw new NotSupportedException();
        }

        public override void ReleaseConnection()
        {
            throw new NotSupportedException();
        }

        public override Task WriteDataAsync(byte[] message)
        {
            throw new NotSupportedException();
        }

        public override Task<byte[]> ReadDataAsync()
        {
            throw new NotSupportedException();
        }

        public override Task<byte[]> ReadDataAsync(int count)
        {
            throw new NotSupportedException();
        }
    }
}
