/*
 * Drives the replication wizard's page models, DefaultStartUp and the device-wait service against
 * devices served over a pty Line, plus Modbus TCP on port 502 for one of them. Page models are
 * activated and written through UiThread.Run, which returns the delegate's result. Their
 * background polling is checked with Line.Eventually because results arrive asynchronously. Two
 * projects are used: Series200, embedded in the wizard's assembly, and ContainersVer2, read from
 * resource files beside the test binaries. A port page must be deactivated, and its Polling task
 * must end, before a load page takes over the same port.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Resources;
using System.Text;
using JalmenexDevice;
using ModbusDevice;
using ReplicationUtilite;
using System.Threading;
using Jalmenex.MxProtocolCommon.Connections;
using Jalmenex.MxProtocolCommon.Cryptography;
using ReplicationUtilite.ApplicationLayer;
using ReplicationUtilite.ApplicationLayer.ContainersVer2;
using ReplicationUtilite.Domain_Layer;
using ReplicationUtilite.Factories;
using ReplicationUtilite.InfrastructureLayer.Adapters;
using ReplicationUtilite.InfrastructureLayer.Details;
using ReplicationUtilite.ViewModels;
using Xunit;
using ReadDeviceIdentificationService = ReplicationUtilite.ApplicationLayer.ReadDeviceIdentificationService;

namespace Replication.Tests
{
    /// <summary>
    /// The wizard's jobs through its own page models and services, joined as DefaultStartUp and
    /// BaseStartUp join them, against the device stand-ins.
    /// </summary>
    public class ReplicationTests
    {
        /// <summary>The project embedded in the wizard's build (Series200).</summary>
        private static IResourcesRepository Series200 => new ResourcesRepository(new ResourceManager("external", typeof(Device).Assembly));

        /// <summary>
        /// The file-based ContainersVer2 resources are read from the test's base directory, so they
        /// must be copied beside the test binaries.
        /// </summary>
        private static IResourcesRepository ContainersVer2 =>
            new ResourcesRepository(ResourceManager.CreateFileBasedResourceManager("ContainersVer2", AppDomain.CurrentDomain.BaseDirectory, null));

        /// <summary>
        /// Both identification services are passed, so one VerifyDeviceService can recognise either
        /// kind of device.
        /// </summary>
        private static VerifyDeviceService Verification(IResourcesRepository repository) =>
            new VerifyDeviceService(repository, new ReadDeviceIdentificationService(), new ReadJalmenexDeviceIdentificationService());

        private static JalmenexDeviceStandIn Series200Device(Line line)
        {
            // The device file gives name, firmware version and parameters; r.oe starts at 00 so
            // the project's write to 1 can be seen.
            var device = new JalmenexDeviceStandIn(line.Write("s200.txt", "d.sel 00", "dev " + Line.Hex("MK110-22"), "ver " + Line.Hex("V1.05"), "r.oe 00", "u.nam -"));
            // The device serves line.Device, the end opposite line.Master, which the tests open.
            device.StartSerial(line.Device);
            return device;
        }

        private static ModbusDeviceStandIn ContainersVer2Device(Line line)
        {
            // Identity text sits at holding registers 0xF000 (name) and 0xF010 (version), and the
            // device accepts only the password 1234.
            var device = new ModbusDeviceStandIn(line.Write("cv2.txt", Line.Registers(0xF000, "MV210-101").Concat(Line.Registers(0xF010, "1.0")).ToArray()))
                {Password = "1234"};
            device.StartSerial(line.Device);
            // Port 502 is the standard Modbus TCP port; the Ethernet tests reach it on 127.0.0.1.
            device.StartTcp(502);
            return device;
        }

        [Fact]
        public void StartUpTakesPortSettingsFromTheCommandLine()
        {
            var serialPort = new SerialPort();
            using (var startUp = new DefaultStartUp(serialPort, new Device(), new TransmitterLazySingleton(serialPort), new ResourceManager("external", typeof(Device).Assembly)))
            {
                // Keys are matched ignoring case and may start with - or /; an argument with no
                // value, such as -Address, changes none of the settings checked here.
                startUp.AplySerialPortSettings(new[] {"-PortName:/tmp/Replication.Tests/wizard", "/baudrate:19200", "-Address"});
                Assert.Equal("/tmp/Replication.Tests/wizard", serialPort.PortName);
                Assert.Equal(19200, serialPort.BaudRate);
                // A backslash prefix is accepted too, and a baud rate that is not a number sets
                // 9600, replacing the earlier 19200.
                startUp.AplySerialPortSettings(new[] {@"\BaudRate:fast"});
                Assert.Equal(9600, serialPort.BaudRate);
            }

            var main = new MainViewModel(null, null);
            // Activating the hello page turns on the Next button.
            new HelloViewModel(Series200, null).Activate(main);
            Assert.True(main.NextButtonEnabled);
        }

        [Fact]
        public void PortPageIdentifiesTheDeviceAndShowsTheErrorWhenNothingAnswers()
        {
            // Two lines: one served by the Series200 device, one with nothing on its far end.
            using (var line = new Line())
            using (var silent = new Line())
            using (Series200Device(line))
            using (var ui = new UiThread())
            {
                var serialPort = new SerialPort(line.Master, 9600);
                var page = new PortSettingsViewModel(new TransmitterLazySingleton(serialPort), serialPort, new Device(), Verification(Series200), null);
                var main = new MainViewModel(null, null);
                // Activation runs on the UI thread; the lambda returns 0 only so that Run has a
                // value to return.
                ui.Run(() =>
                {
                    page.Activate(main);
                    return 0;
                });
                // The page identifies the device in the background, so Eventually repeats the
                // check until it holds.
                Line.Eventually(() => page.DeviceState == "Connected device: MK110-22, firmware V1.05." && main.NextButtonEnabled);
                // The device reports V1.05 while the project carries 1.10, so the page announces
                // that the firmware will be written.
                Assert.Equal("The device firmware V1.05 differs from the project's firmware 1.10: the firmware will be written.", page.PortDescription);

                // Pointing the page at the silent line yields the not-connected text and turns
                // Next off.
                ui.Run(() => page.PortName = silent.Master);
                Line.Eventually(() => page.ConnectingError == "The device is not connected." && !main.NextButtonEnabled);
                Assert.Equal("The device is not connected.", page.DeviceState);
                ui.Run(() =>
                {
                    page.Deactivate();
                    return 0;
                });
                // ContinueWith turns a faulted or cancelled Polling task into a completed one, so
                // Wait returns true as soon as polling ends within five seconds rather than
                // throwing.
                Assert.True(page.Polling.ContinueWith(t => { }).Wait(5000));
            }
        }

        [Fact]
        public void WritesTheProjectToASeries200DeviceFlashingOnlyAnotherFirmware()
        {
            using (var line = new Line())
            using (var device = Series200Device(line))
            using (var ui = new UiThread())
            {
                var serialPort = new SerialPort(line.Master, 9600);
                // The load page gets the transmitter's instance directly, with no port page in
                // between.
                var page = new LoadProjectPageViewModel(Series200, new TransmitterLazySingleton(serialPort).GetInstance(), new Device(), Verification(Series200), serialPort);
                var main = new MainViewModel(null, null);
                ui.Run(() =>
                {
                    page.Activate(main);
                    return 0;
                });
                // Write runs on the UI thread and returns a task.
                Assert.True(ui.Run(page.Write).Wait(60000));
                Assert.Equal("The project was written to the device.", page.State);
                // The device holds exactly what was written: one firmware write, a 300-byte image
                // with its header, ver now V1.10, r.oe 1, u.nam LINE-1 and a 200-byte user
                // program.
                Assert.Equal(1, device.FirmwareWrites);
                Assert.StartsWith("FIRMWARE V1.10\n", Encoding.ASCII.GetString(device.Firmware));
                Assert.Equal(300, device.Firmware.Length);
                Assert.Equal("V1.10", Encoding.ASCII.GetString(device.Value("ver")));
                Assert.Equal(new byte[] {1}, device.Value("r.oe"));
                Assert.Equal("LINE-1", Encoding.ASCII.GetString(device.Value("u.nam")));
                Assert.StartsWith("USER PROGRAM LINE-1\n", Encoding.ASCII.GetString(device.UserProgram));
                Assert.Equal(200, device.UserProgram.Length);
                Assert.Equal(150, main.ProgressCurrentValue);

                // The next device of the same firmware gets the parameters and the program only.
                Assert.True(ui.Run(page.Write).Wait(30000));
                // The device now reports the project's firmware, so the second write skips
                // flashing and the count stays 1.
                Assert.Equal(1, device.FirmwareWrites);

                using (var silent = new Line())
                {
                    var silentPort = new SerialPort(silent.Master, 9600);
                    var nothing = new LoadProjectPageViewModel(Series200, new TransmitterLazySingleton(silentPort).GetInstance(), new Device(), Verification(Series200), silentPort);
                    ui.Run(() =>
                    {
                        nothing.Activate(main);
                        return 0;
                    });
                    // With nothing answering, the Write task faults and Wait throws
                    // AggregateException; the page still shows not connected and leaves IsWriting
                    // false.
                    Assert.Throws<AggregateException>(() => ui.Run(nothing.Write).Wait(30000));
                    Assert.Equal("The device is not connected.", nothing.State);
                    Assert.False(nothing.IsWriting);
                }
            }
        }

        [Fact]
        public void WritesTheProjectToAContainersVer2DeviceOverRtuAndTcpAwaitingItAfterTheFirmware()
        {
            using (var line = new Line())
            using (var device = ContainersVer2Device(line))
            using (var ui = new UiThread())
            {
                var serialPort = new SerialPort(line.Master, 9600);
                // The Device, transmitter and serial port are shared by both pages, so the port
                // page's connection choice and password reach the load page.
                var target = new Device();
                var transmitter = new TransmitterLazySingleton(serialPort);
                var ports = new PortSettingsViewModel(transmitter, serialPort, target, Verification(ContainersVer2), null) {Password = "1234"};
                var load = new LoadProjectPageViewModel(ContainersVer2, transmitter.GetInstance(), target, Verification(ContainersVer2), serialPort);
                var main = new MainViewModel(null, null);
                ui.Run(() =>
                {
                    ports.Activate(main);
                    return 0;
                });
                // Next turns on once the port page has identified the device with password 1234.
                Line.Eventually(() => main.NextButtonEnabled);
                ui.Run(() =>
                {
                    // The port page is deactivated before the load page is activated, and its
                    // Polling task is awaited below before writing starts.
                    ports.Deactivate();
                    load.Activate(main);
                    return 0;
                });
                Assert.True(ports.Polling.ContinueWith(t => { }).Wait(5000));
                Assert.True(ui.Run(load.Write).Wait(90000));
                Assert.Equal("The project was written to the device.", load.State);
                Assert.Equal(1, device.FirmwareWrites);
                // StoredFile(2) holds the firmware and StoredFile(1) the user program, equal byte
                // for byte to the project's stream.
                Assert.StartsWith("FIRMWARE 1.2\n", Encoding.ASCII.GetString(device.StoredFile(2)));
                Assert.Equal(ContainersVer2.GetUserProgramStream(), device.StoredFile(1));
                // Register 0xF010 now holds '1' in its high byte and '.' in its low one, the start
                // of the new version text 1.2.
                Assert.Equal((ushort) (('1' << 8) | '.'), device.Value("holding", 0xF010));

                // The next write goes over TCP, chosen on the port page as the user does.
                ports.ConnectionType = ConnectionType.Ethernet;
                ports.IpAddress = "127.0.0.1";
                // Next is reset to false so Eventually waits for the Ethernet identification
                // instead of seeing the earlier serial result.
                main.NextButtonEnabled = false;
                ui.Run(() =>
                {
                    ports.Activate(main);
                    return 0;
                });
                Line.Eventually(() => main.NextButtonEnabled && ports.DeviceState == "Connected device: MV210-101, firmware 1.2.");
                ui.Run(() =>
                {
                    ports.Deactivate();
                    load.Activate(main);
                    return 0;
                });
                Assert.True(ports.Polling.ContinueWith(t => { }).Wait(5000));
                Assert.True(ui.Run(load.Write).Wait(30000));
                Assert.Equal("The project was written to the device.", load.State);
                // Still one firmware write: over TCP the device already reported the project's
                // firmware.
                Assert.Equal(1, device.FirmwareWrites);
            }
        }

        [Fact]
        public void WrongDevicePasswordIsRefusedAndTheRightOneAccepted()
        {
            using (var line = new Line())
            using (ContainersVer2Device(line))
            using (var ui = new UiThread())
            {
                var serialPort = new SerialPort(line.Master, 9600);
                var target = new Device();
                var page = new PortSettingsViewModel(new TransmitterLazySingleton(serialPort), serialPort, target, Verification(ContainersVer2), null)
                    {ConnectionType = ConnectionType.Ethernet, IpAddress = "127.0.0.1", Password = "0000"};
                var main = new MainViewModel(null, null);
                ui.Run(() =>
                {
                    page.Activate(main);
                    return 0;
                });
                // A wrong password stops at this error text and keeps Next off.
                Line.Eventually(() => page.ErrorMessage == "The device password is wrong.");
                Assert.False(main.NextButtonEnabled);

                // Setting the right password on the UI thread lets the page's next poll succeed.
                ui.Run(() => page.Password = "1234");
                // The page polls the device; under load one poll may time out, so the state is
                // awaited rather than read once.
                Line.Eventually(() => page.ErrorMessage == null && main.NextButtonEnabled
                                      && page.DeviceState == "Connected device: MV210-101, firmware 1.0.");
                // The accepted password is copied to the shared Device.
                Assert.Equal("1234", target.Password);
                ui.Run(() =>
                {
                    page.Deactivate();
                    return 0;
                });
            }
        }

        [Fact]
        public void WaitingForADeviceThatDoesNotComeBackEndsWithTheLostCommunication()
        {
            var wait = new WaitForDeviceService(new ReadDeviceIdentificationService(),
                new ModbusMasterFactory(new SerialPort()), new TaskDelayService());
            var device = new Device {ConnectionType = ConnectionType.Ethernet, IpAddress = "127.0.0.1"};
            // Wait's task faults, so Wait throws AggregateException, whose inner exception carries
            // the lost-communication message.
            var lost = Assert.Throws<AggregateException>(() => wait.Wait(new ModbusConnection(1, new MxDesCrypter()), device, CancellationToken.None, 0).Wait(10000));
            Assert.Equal("Communication with the device was lost.", Assert.IsType<CommunicationWithDeviceWasLostException>(lost.InnerException).Message);
        }

        [Fact]
        public void PortPageOffersThePortsAndTheProjectsConnectionTypesAndRefusesABadIpAddress()
        {
            // The port name set on the SerialPort shows up among the page's Ports.
            var serialPort = new SerialPort("/tmp/Replication.Tests/ports");
            var target = new Device();
            var series200 = new PortSettingsViewModel(new TransmitterLazySingleton(serialPort), serialPort, target, Verification(Series200), null);
            // The Series200 project offers only the serial port, while ContainersVer2 offers
            // serial and Ethernet.
            Assert.Equal(new[] {ConnectionType.SerialPort}, series200.ConnectionTypes);
            Assert.Contains(series200.Ports, port => port.Name == "/tmp/Replication.Tests/ports");

            var page = new PortSettingsViewModel(new TransmitterLazySingleton(serialPort), serialPort, target, Verification(ContainersVer2), null);
            Assert.Equal(new[] {ConnectionType.SerialPort, ConnectionType.Ethernet}, page.ConnectionTypes);
            page.ConnectionType = ConnectionType.Ethernet;
            // 300 exceeds 255, so validation fails with the error text and target.IpAddress stays
            // null; a valid address is copied to the target.
            page.IpAddress = "192.168.1.300";
            Assert.True(page.ContainsPortSettingsErrors());
            Assert.Equal("Enter an IP address as four numbers 0-255 separated by dots.", page.Error);
            Assert.Null(target.IpAddress);
            page.IpAddress = "127.0.0.1";
            Assert.False(page.ContainsPortSettingsErrors());
            Assert.Equal("127.0.0.1", target.IpAddress);
        }
    }
}
