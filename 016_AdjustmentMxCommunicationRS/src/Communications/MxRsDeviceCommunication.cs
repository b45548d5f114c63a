/*
 * Talks to one Modbus RTU device over a serial port whose settings are fixed at construction. Each
 * read, write and reread leases a pooled connection for those settings and wraps it in an RTU
 * master. It then checks the device is online and hands the master to base-class helpers,
 * returning the connection in a finally block even when a step throws. GetModbusMaster and
 * ReleaseModbusMaster instead split one lease across two calls and share the connection through a
 * field, so each GetModbusMaster has to be followed by ReleaseModbusMaster.
 */
using Adjustment.CommonMxCommunication.Services;
using Adjustment.CommunicationManager;
using CalibrationUtilityTool.CommonObject;
using CalibrationUtilityTool.CommonObject.Communication;
using CalibrationUtilityTool.CommonObject.ConfigurationClasses;
using Modbus.Device;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Modbus;

namespace Adjustment.MxCommunicationRS.Communications
{
    public class MxRsDeviceCommunication : CommonMxCommunication.Communications.MxDeviceCommunication
    {
        private int _baudRate;
        private Parity _parity;
        private int _dataBits;
        private StopBits _stopBits;
        private string _serialPort;
        /// <summary>
        /// Connection leased by GetModbusMaster and held until ReleaseModbusMaster returns it; null
        /// before the first lease and after each release.
        /// </summary>
        private SerialConnection _comCommunication;

        /// <summary>
        /// The address string becomes the Modbus unit byte, so byte.Parse throws for text that is
        /// not a number from 0 to 255; the display name joins address and port, e.g. "5" and "COM3"
        /// give "5 (COM3)".
        /// </summary>
        public MxRsDeviceCommunication(string address, int baudRate, Parity parity, int dataBits, StopBits stopBits, string serialPort) :
            base(byte.Parse(address), address + @" (" + serialPort + @")")
        {
            _baudRate = baudRate;
            _parity = parity;
            _dataBits = dataBits;
            _stopBits = stopBits;
            _serialPort = serialPort;
        }

        public MxRsDeviceCommunication(IReadOnlyDictionary<string, IDeviceService> services, string address, int baudRate, Parity parity,
            int dataBits, StopBits stopBits, string serialPort) : this(address, baudRate, parity, dataBits, stopBits, serialPort)
        {
            // Copies the given services into a new dictionary so later changes to the caller's map
            // do not reach this instance, then points every service that needs a communication
            // back at this object.
            _availableServices = services.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            _availableServices.Values.OfType<ICommunicationRequiredService>().ToList()
                .ForEach(com => com.Communication = this);
        }

        /// <summary>
        /// The copy is built with the settings-only constructor, so it carries no services.
        /// </summary>
        protected override CommonMxCommunication.Communications.MxDeviceCommunication CopyBaseCommunication()
        {
            return new MxRsDeviceCommunication(ModbusAddress.ToString(), _baudRate, _parity, _dataBits, _stopBits,
                _serialPort);
        }

        public override async Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters)
        {
            // Leases the pooled connection for this port and these settings; it must be returned
            // in the finally below.
            var comCommunication = CommunicationPool.GetSerialPortConnection(
                _serialPort, _baudRate, _parity, _dataBits, _stopBits);

            try
            {
                var master = ModbusSerialMaster.CreateRtu(comCommunication.Transport);

                // Only the write timeout is set here, so reads keep the transport's existing read
                // timeout, unlike GetModbusMaster which sets both to 1500 ms.
                master.Transport.WriteTimeout = 1500;

                // The online check runs before any parameter is written, so an unreachable device
                // fails here and the finally still releases the connection.
                await CheckIsOnline(master);

                return await WriteModbusParameters(master, ModbusAddress, parameters);
            }
            finally
            {
                CommunicationPool.ReleaseConnection(comCommunication);
            }
        }

        public override async Task<Dictionary<Parameter, object>> ReadParametersValues(
            IEnumerable<Parameter> parameters)
        {
            var comCommunication = CommunicationPool.GetSerialPortConnection(
                _serialPort, _baudRate, _parity, _dataBits, _stopBits);

            try
            {
                var master = ModbusSerialMaster.CreateRtu(comCommunication.Transport);

                master.Transport.WriteTimeout = 1500;

                await CheckIsOnline(master);

                return await ReadModbusParametersValues(master, ModbusAddress, parameters);
            }
            finally
            {
                CommunicationPool.ReleaseConnection(comCommunication);
            }
        }

        public override async Task<Device> RereadDevice(string password, CancellationToken cancellationToken)
        {
            var comCommunication = CommunicationPool.GetSerialPortConnection(
                _serialPort, _baudRate, _parity, _dataBits, _stopBits);

            try
            {
                var master = ModbusSerialMaster.CreateRtu(comCommunication.Transport);
                
                master.Transport.WriteTimeout = 1500;
                await CheckIsOnline(master);

                // Builds its own DeviceModbusConnection with null for the extra argument that
                // MainCommunication fills with its Addition value, and passes this instance as the
                // communication for the returned device.
                var mxComm = new CommonMxCommunication.DeviceModbusConnection(master, ModbusAddress, null);

                return await mxComm.ReadConfigurationAsync(this, password, cancellationToken);
            }
            finally
            {
                CommunicationPool.ReleaseConnection(comCommunication);
            }
        }

        /// <summary>
        /// Unlike the other operations this does no online check and leaves the connection leased;
        /// the caller owns it until ReleaseModbusMaster.
        /// </summary>
        public override async Task<ModbusMaster> GetModbusMaster()
        {
            _comCommunication = CommunicationPool.GetSerialPortConnection(
                _serialPort, _baudRate, _parity, _dataBits, _stopBits);

            var master = ModbusSerialMaster.CreateRtu(_comCommunication.Transport);

            master.Transport.ReadTimeout = 1500;
            master.Transport.WriteTimeout = 1500;

            return master;
        }

        public override void ReleaseModbusMaster()
        {
            // Returns the connection from the latest GetModbusMaster and clears the field so the
            // next lease starts fresh.
            CommunicationPool.ReleaseConnection(_comCommunication);
            _comCommunication = null;
        }
    }
}
