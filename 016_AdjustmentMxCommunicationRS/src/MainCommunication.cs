/*
 * Plugs the serial Modbus protocol into the host as an exported ICommunication, offering
 * serial-port channels and views bound to one shared protocol view model. Both GetDevice overloads
 * end in ReadConfigurationFromDevice. One builds serial settings from the address, speed, parity,
 * data bits and stop bits chosen in that view model plus the channel's port name; the other takes
 * ready settings. The read leases a pooled serial connection, reads the device configuration
 * through an RTU master, logs and rethrows any failure, and releases the connection in every case.
 */
using Adjustment.CommonCommunication.ViewModels;
using Adjustment.CommonCommunication.Views;
using Adjustment.CommunicationManager;
using Adjustment.MxCommunicationRS.Communications;
using Adjustment.MxCommunicationRS.Views;
using CalibrationUtilityTool.CommonObject;
using CalibrationUtilityTool.CommonObject.Communication;
using Jalmenex.Common.Tools.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using DevExpress.Mvvm.POCO;

namespace Adjustment.MxCommunicationRS
{
    [Export(typeof(ICommunication))]
    public class MainCommunication : ICommunication
    {
        private readonly CommonProtocolViewModel _commonViewModel;

        /// <summary>
        /// Last addition object given to GetDevice; it is stored here and passed on to the
        /// DeviceModbusConnection in ReadConfigurationFromDevice.
        /// </summary>
        protected object Addition;

        public IEnumerable<CommunicationChannel> Channels
        {
            get { return SerialPortChannel.GetSerialPortChannels(255); }
        }

        public string Title { get { return FenleLix.Brand.Properties.Resources.MxProtocolName; } }
        public string ProtocolName { get { return FenleLix.Localization.Properties.Resources.MxProtocol; } }

        public bool CanSearchDevice { get { return true; } }

        public ContentControl FindDeviceContentControl { get; private set; }
        public ContentControl PortContentControl { get { return null; } }
        public ContentControl CommonProtocolView { get; private set; }

        /// <summary>
        /// One view model instance backs both the protocol settings view and the find-device view,
        /// so values entered in either are what GetDevice reads.
        /// </summary>
        public MainCommunication()
        {
            _commonViewModel = ViewModelSource<CommonProtocolViewModel>.Create();
            CommonProtocolView = new CommonProtocolControl { DataContext = _commonViewModel };
            FindDeviceContentControl = new FindView { DataContext = _commonViewModel };
        }

        public async Task<Device> GetDevice(CommunicationChannel channel, string password, object addition)
        {
            Addition = addition;

            // The address is formatted with the invariant culture, so 5 becomes "5", which
            // MxRsDeviceCommunication and Convert.ToByte later parse back into the unit byte; a
            // channel that is not a SerialPortChannel throws InvalidCastException here.
            var settings = new SerialPortDeviceCommunicationSettings(_commonViewModel.DeviceAddress.ToString(CultureInfo.InvariantCulture),
                (int)_commonViewModel.SpeedSettings.SelectedValue.Value,
                (Parity)_commonViewModel.ParitySettings.SelectedValue.Value,
                (int)_commonViewModel.DataBitsSettings.SelectedValue.Value,
                (StopBits)_commonViewModel.StopBitSettings.SelectedValue.Value,
                ((SerialPortChannel)channel).PortName);

            var cancellationToken = new CancellationTokenSource();

            return await ReadConfigurationFromDevice(settings, password, cancellationToken.Token);
        }

        public async Task<Device> GetDevice(IDeviceCommunicationSettings settings, string password, object addition)
        {
            Addition = addition;

            var cancellationToken = new CancellationTokenSource();

            // The as cast gives null for settings of another type, and ReadConfigurationFromDevice
            // then throws on its first property read, before any connection is leased or the error
            // is logged.
            return await ReadConfigurationFromDevice(settings as SerialPortDeviceCommunicationSettings, password,
                cancellationToken.Token);
        }

        private async Task<Device> ReadConfigurationFromDevice(SerialPortDeviceCommunicationSettings settings, string password, CancellationToken cancellationToken)
        {
            const string methodName = "ReadConfigurationFromDevice";
            var type = typeof (MainCommunication);

            var baudRate = settings.BaudRate;
            var parity = settings.Parity;
            var dataBits = settings.DataBits;
            var stopBits = settings.StopBits;
            var serialPort = settings.SerialPort;

            var connection = CommunicationPool.GetSerialPortConnection(serialPort, baudRate, parity, dataBits, stopBits);

            try
            {
                var master = Modbus.Device.ModbusSerialMaster.CreateRtu(connection.Transport);

                // Both timeouts are set to 1500 ms here, while the parameter methods of
                // MxRsDeviceCommunication set only the write timeout.
                master.Transport.WriteTimeout = 1500;
                master.Transport.ReadTimeout = 1500;

                // The new communication object has no services and is passed to
                // ReadConfigurationAsync along with the master.
                var mxComm = new MxRsDeviceCommunication(settings.Address, baudRate, parity, dataBits, stopBits, serialPort);

                var deviceConnection = new CommonMxCommunication.DeviceModbusConnection(master, Convert.ToByte(settings.Address), Addition);

                return await deviceConnection.ReadConfigurationAsync(mxComm, password, cancellationToken);
            }
            catch (Exception ex)
            {
                JalmenexLogging.LogErrorException(type, methodName, serialPort, ex);
                // Bare throw rethrows the original exception with its stack trace after logging,
                // so callers still see the failure.
                throw;
            }
            finally
            {
                CommunicationPool.ReleaseConnection(connection);
            }
        }
    }
}
