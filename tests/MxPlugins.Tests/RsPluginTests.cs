using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Adjustment.CommunicationManager;
using CommonMxCommunication.Helpers;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Exceptions;
using MxCommunicationRS;
using MxCommunicationRS.Communications;
using MxCommunicationRS.ViewModels;
using Xunit;
using Resources = FenleLix.Localization.Properties.Resources;

namespace MxPlugins.Tests
{
    [Collection(MxDevices.Collection)]
    public class RsPluginTests
    {
        private readonly MxDevices _devices;

        public RsPluginTests(MxDevices devices)
        {
            _devices = devices;
        }

        /// <summary>The plug-in with automatic port settings (115200 8N1), as the configurer starts it.</summary>
        private static MainCommunication Plugin()
        {
            var rs = Host.Get<MainCommunication>();
            rs.IsAuto = true;
            return rs;
        }

        [Fact]
        public async Task ScanOfAddressesFindsTheDeviceAtItsAddress()
        {
            var rs = Plugin();
            rs.AddressStart = 1;
            rs.AddressEnd = 3;
            var progress = new Recorder<ScanNetworkAsyncProgress>();

            var devices = await rs.ScanNetworkAsync(MxDevices.Channel(_devices.RtuPort), "", progress, CancellationToken.None);

            var device = Assert.Single(devices);
            Assert.Same(device, Assert.Single(progress.Reports).Device);
            Assert.Equal("MX-210", device.DeviceName);
            var communication = Assert.IsType<MxRsDeviceCommunication>(device.DeviceCommunication);
            Assert.Equal(MxDevices.RtuAddress, communication.ModbusAddress);
            var settings = (SerialCommunicationSettings) communication.GetCommunicationSettings();
            Assert.Equal(new object[] {_devices.RtuPort, 115200, Parity.None, 8, StopBits.One},
                new object[] {settings.Port, settings.BaudRate, settings.Parity, settings.DataBits, settings.StopBits});

            rs.FindAddress = MxDevices.RtuAddress;
            Assert.Equal("MX-210", (await rs.FindDeviceAsync(MxDevices.Channel(_devices.RtuPort), "", CancellationToken.None)).DeviceName);
            rs.FindAddress = 3;
            await Assert.ThrowsAsync<TimeoutException>(() => rs.FindDeviceAsync(MxDevices.Channel(_devices.RtuPort), "", CancellationToken.None));
        }

        [Fact]
        public void ScanRangeRefusesAnEndBeforeTheStart()
        {
            var rs = Plugin();
            var range = Host.ViewModel<ScanNetworkViewModel>(rs, "_scanNetworkViewModel");

            range.AddressStart = "10";
            range.AddressEnd = "5";
            Assert.Equal(Resources.ConfigurationProtocol_RS_AddressMaxLesserThenMinError, range.Error);
            Assert.Equal(range.Error, range[nameof(range.AddressEnd)]);
            Assert.Equal("", range[nameof(range.AddressStart)]);
            Assert.False(rs.CanSearchDevice);

            range.AddressEnd = "20";
            Assert.Equal("", range.Error);
            Assert.True(rs.CanSearchDevice);

            range.AddressStart = "248";
            Assert.Equal(Resources.ModbusAddressValueError, range.Error);
            Assert.Equal("", range.AddressStart);
            Assert.Equal(10, rs.AddressStart);
        }

        [Fact]
        public void PortSettingsGoToThePluginAndAreKeptForItsNextStart()
        {
            var rs = Plugin();
            var main = Host.ViewModel<MainViewModel>(rs, "_mainViewModel");
            main.ConnectionSettings.SelectedValue = main.ConnectionSettings.PossibleValues[1];
            Assert.False(rs.IsAuto);
            Assert.True(main.SettingsVisibility);
            main.SpeedSettings.SelectedValue = main.SpeedSettings.PossibleValues.Single(v => (int) v.Value == 9600);
            Assert.Equal(9600, rs.BaudRate);
            var rs2 = Host.Get<MainCommunication>();
            Assert.False(rs2.IsAuto);
            Assert.Equal(9600, rs2.BaudRate);
            main.ConnectionSettings.SelectedValue = main.ConnectionSettings.PossibleValues[0];
            main.FindAddress = "300";
            Assert.Equal(1, rs.FindAddress);
            main.FindAddress = "";
            Assert.Equal(Resources.ModbusAddressValueError, main.Error);
            Assert.False(rs.CanSearchDevice);
        }

        [Fact]
        public async Task ReadsWritesAndRereadsOverRtuAndAChangedDeviceIsAConflict()
        {
            var rs = Plugin();
            rs.FindAddress = MxDevices.RtuAddress;
            var device = await rs.FindDeviceAsync(MxDevices.Channel(_devices.RtuPort), "", CancellationToken.None);
            var communication = (MxRsDeviceCommunication) device.DeviceCommunication;
            var setpoint = device.AllDeviceParameters.Single(p => p.Name == "Setpoint");
            try
            {
                var read = await communication.UpdateParameters(device.AllDeviceParameters);
                Assert.Equal(ReadWriteStatus.Success, read.Status);
                Assert.Equal(20.5m, setpoint.Value);

                setpoint.Value = -3.25m;
                Assert.Equal(ReadWriteStatus.Success, (await communication.WriteParameters(new[] {setpoint})).Status);
                Assert.Equal(BitConverter.ToUInt16(BitConverter.GetBytes(-3.25f), 2), _devices.Rtu.Value("holding", 0x21));
                Assert.Equal(-3.25m, (await communication.ReadParametersValues(new[] {setpoint})).Single().Value);
                Assert.Equal("MX-210", (await communication.RereadDevice("", CancellationToken.None)).DeviceName);
                setpoint.Value = 20.5m;
                await communication.WriteParameters(new[] {setpoint});

                // Another device (another factory number, the same parameter tree) now answers at
                // that address: the serial line asks for the factory number, so it is a conflict.
                _devices.Rtu.SetMxString(0xF084, "7654321");
                _devices.Rtu.SetMxProgram(CryptoHelper.Encrypt(MxDevices.Image("Other").Program(0x0301), ""));
                var conflict = await Assert.ThrowsAsync<DeviceConflictException>(() => communication.WriteParameters(new[] {setpoint}));
                Assert.True(conflict.IsRequestSerial);
                Assert.Equal(communication.Address, conflict.DeviceAddress);

                // Nothing answers on another line.
                var silent = new MxRsDeviceCommunication(MxDevices.RtuAddress.ToString(), 115200, Parity.None, 8, StopBits.One, _devices.Pair("silent", out _));
                await Assert.ThrowsAsync<DeviceOfflineException>(() => silent.ReadParametersValues(new[] {setpoint}));
            }
            finally
            {
                _devices.Rtu.LoadMx(Path.Combine(_devices.Folder, "device.mx"));
            }
        }

        [Fact]
        public async Task RebindsADeviceToTheChosenPortAndAddress()
        {
            var rs = Plugin();
            rs.FindAddress = MxDevices.RtuAddress;
            var offline = await rs.ReadConfiguration(rs.DeviceConfigurations.Single(c => c.Name == Host.PackageName));
            var services = offline.DeviceCommunication.GetServices();

            var rebound = (MxRsDeviceCommunication) rs.UpdateCommunication(offline.DeviceCommunication, MxDevices.Channel(_devices.RtuPort));
            var fromOffline = (MxRsDeviceCommunication) rs.UpdateCommunication(new DeviceOfflineCommunication(services), MxDevices.Channel(_devices.RtuPort));

            Assert.All(new[] {rebound, fromOffline}, c =>
            {
                Assert.Equal(MxDevices.RtuAddress, c.ModbusAddress);
                Assert.Equal(_devices.RtuPort, ((SerialCommunicationSettings) c.GetCommunicationSettings()).Port);
                Assert.Equal(services.Keys, c.CommunicationServices.Keys);
            });
            // The device answers on the new link with the offline configuration's tree, but the
            // serial line asks for a factory number, which the offline configuration lacks.
            offline.DeviceCommunication = rebound;
            Assert.Equal(DeviceOnlineStatus.DifferentSerialNumber, await rebound.CheckIsOnline());
            Assert.Throws<ArgumentException>(() => rs.UpdateCommunication(rebound, new CommunicationChannel("Ethernet", "eth0")));
        }

        [Fact]
        public async Task PingWaitsUntilTheDeviceAnswers()
        {
            var port = _devices.Pair("ping", out var devicePort);
            var communication = new MxRsDeviceCommunication(MxDevices.RtuAddress.ToString(), 115200, Parity.None, 8, StopBits.One, port);
            var watch = Stopwatch.StartNew();

            var ping = communication.Ping(CancellationToken.None);
            // The first request (after one 10 s interval) gets no answer; the device starts after it.
            await Task.Delay(TimeSpan.FromSeconds(12));
            Assert.False(ping.IsCompleted);
            _devices.Start(MxDevices.RtuAddress).StartSerial(devicePort, 115200);

            Assert.True(await ping);
            Assert.InRange(watch.Elapsed.TotalSeconds, 20, 40);
            Assert.False(CommunicationPool.IsBusySerialPortConnection(port));
        }

        [Fact]
        public async Task RawBytesGoBothWaysOnAHeldPort()
        {
            var port = _devices.Pair("raw", out var devicePort);
            var communication = new MxRsDeviceCommunication(MxDevices.RtuAddress.ToString(), 115200, Parity.None, 8, StopBits.One, port);
            using (var device = new SerialPort(devicePort, 115200) {ReadTimeout = 3000})
            {
                device.Open();
                await communication.LockConnection();
                Assert.True(CommunicationPool.IsBusySerialPortConnection(port));

                await communication.WriteDataAsync(new byte[] {0x10, 0x20, 0x30});
                var received = new byte[3];
                for (var read = 0; read < 3;)
                    read += device.Read(received, read, 3 - read);
                Assert.Equal(new byte[] {0x10, 0x20, 0x30}, received);

                device.Write(new byte[] {9, 8, 7, 6}, 0, 4);
                Assert.Equal(new byte[] {9, 8}, await communication.ReadDataAsync(2));
                Thread.Sleep(200);
                Assert.Equal(new byte[] {7, 6}, await communication.ReadDataAsync());

                communication.ReleaseConnection();
                Assert.False(CommunicationPool.IsBusySerialPortConnection(port));
            }
        }
    }
}
