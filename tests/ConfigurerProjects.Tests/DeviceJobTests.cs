using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Helpers;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using FenleLix.ViewModels.AddDevicesViewModels;
using ModbusDevice;
using Mx.Tests;
using Xunit;
using Resources = FenleLix.Localization.Properties.Resources;

namespace ConfigurerProjects.Tests
{
    /// <summary>
    /// Mx device stand-ins for the device jobs: units 1 and 2 on Modbus TCP at 127.0.0.1 (ports 16200,
    /// 16201) built from one program image, and the same image as a configuration package that the
    /// offline plug-in offers.
    /// </summary>
    public sealed class MxStandIns : IDisposable
    {
        public const string Collection = "Mx stand-ins";
        public const int Port = 16200;
        public const string PackageName = "MX-210 v1.04";
        private readonly List<IDisposable> _devices = new List<IDisposable>();
        private readonly Process _pair;

        public MxStandIns()
        {
            Folder = Path.Combine("/tmp/s17a", Guid.NewGuid().ToString("N"));
            var image = new MxImage();
            image.Folder(0x0100, "Device", () =>
            {
                image.Folder(0x0201, "Network", () =>
                    image.Parameter(ValueTypes.Unsigned, 2, "Address", 0x10, MxImage.Mod(ModificatorsValues.DefaultValue, 1, 0)));
                image.Folder(0x0301, "Measure", () =>
                    image.Parameter(ValueTypes.Float, 4, "Setpoint", 0x20, MxImage.Mod(ModificatorsValues.DefaultValue, BitConverter.GetBytes(12.5f))));
            });
            var program = image.Program(0x0301);
            // The plug-ins look for configuration packages in group\model\version of this folder.
            var package = Path.Combine(Folder, "AutoDetection", "ModulesAI", "MX-210", "1.04");
            Directory.CreateDirectory(package);
            typeof(Jalmenex.Configuration.Default).GetField(nameof(Jalmenex.Configuration.Default.AutoDetectionDevicesConfigurationPath))
                .SetValue(null, Path.Combine(Folder, "AutoDetection"));
            File.WriteAllBytes(Path.Combine(package, "program.bin"), program);
            File.WriteAllLines(Path.Combine(package, PackageName + ".owencfg"), new[]
            {
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>",
                $"<Package UniqueId=\"{Guid.NewGuid()}\" Name=\"{PackageName}\" Version=\"1.04\" Path=\"program.bin\" Hash=\"hash\" />"
            });
            File.WriteAllBytes(Path.Combine(Folder, "program.bin"), CryptoHelper.Encrypt(program, ""));
            File.WriteAllLines(Path.Combine(Folder, "device.mx"), new[]
                {"name MX-210", "version 1.04", "factory 1234567", "protocol 4", "program program.bin"});
            // Address 7, Setpoint 20.5
            File.WriteAllLines(Path.Combine(Folder, "registers.txt"), new[] {"holding 16 7", "holding 32 0", "holding 33 16804"});
            First = Start(Port);
            Second = Start(Port + 1);
            // Unit 2 on one end of a socat pty pair; the configurer opens the other end.
            RtuPort = Path.Combine(Folder, "rtu");
            _pair = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={RtuPort} pty,raw,echo=0,link={RtuPort}-device") {UseShellExecute = false});
            for (var i = 0; i < 50 && !(File.Exists(RtuPort) && File.Exists(RtuPort + "-device")); i++)
                Thread.Sleep(100);
            Rtu = new ModbusDeviceStandIn(Path.Combine(Folder, "registers.txt"), 2);
            Rtu.LoadMx(Path.Combine(Folder, "device.mx"));
            Rtu.StartSerial(RtuPort + "-device", 115200);
            _devices.Add(Rtu);
        }

        public string RtuPort { get; }

        public ModbusDeviceStandIn Rtu { get; }

        /// <summary>The channel the configurer lists for a serial port (its constructor is private).</summary>
        public SerialPortChannel RtuChannel => (SerialPortChannel) Activator.CreateInstance(typeof(SerialPortChannel),
            BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] {RtuPort, RtuPort, RtuPort, (byte) 255}, null);

        public string Folder { get; }

        public ModbusDeviceStandIn First { get; }

        public ModbusDeviceStandIn Second { get; }

        private ModbusDeviceStandIn Start(int port)
        {
            var device = new ModbusDeviceStandIn(Path.Combine(Folder, "registers.txt"));
            device.LoadMx(Path.Combine(Folder, "device.mx"));
            device.StartTcp(port);
            _devices.Add(device);
            return device;
        }

        public void Dispose()
        {
            _devices.ForEach(d => d.Dispose());
            _pair.Kill();
        }
    }

    [CollectionDefinition(MxStandIns.Collection)]
    public class MxStandInsCollection : ICollectionFixture<MxStandIns>
    {
    }

    [Collection(MxStandIns.Collection)]
    public class DeviceJobTests
    {
        private readonly MxStandIns _devices;

        public DeviceJobTests(MxStandIns devices)
        {
            _devices = devices;
        }

        /// <summary>The add-devices dialog opened by its ribbon button, with what the user does in it.</summary>
        private static void AddDevices(Configurer configurer, Action<AddDeviceMainViewModel, DevicesSearchViewModel> inDialog)
        {
            configurer.User.InDialog = vm =>
            {
                var wizard = (AddDeviceMainViewModel) vm;
                inDialog(wizard, (DevicesSearchViewModel) wizard.SearchViewModel);
                return null;
            };
            ProjectTests.Press(configurer.ViewModel.ToolbarDeviceItems[0]);
        }

        private static void Search(DevicesSearchViewModel search)
        {
            Assert.True(search.SearchCommand.CanExecute(null));
            ((AsyncCommand) search.SearchCommand).ExecuteAsync().Wait();
        }

        private static void AddSelected(AddDeviceMainViewModel wizard)
        {
            var selection = (DevicesSelectionViewModel) wizard.DevicesViewModel;
            // Scanned devices arrive through the scan's progress reports.
            for (var i = 0; i < 50 && !selection.GridViewModel.FoundedDevices.Any(); i++)
                Thread.Sleep(100);
            ((AsyncCommand) selection.AddDevicesCommand).ExecuteAsync().Wait();
        }

        /// <summary>The channel (network card, serial port, offline) and the protocol chosen in the dialog.</summary>
        private static ICommunication Choose(DevicesSearchViewModel search, Func<CommunicationChannel, bool> channel, Type protocol)
        {
            search.SelectedChannel = search.Channels.First(channel);
            search.SelectedProtocol = search.Protocols.Single(p => p.GetType() == protocol);
            return search.SelectedProtocol;
        }

        [Fact]
        public void J9_DevicesAreAddedByScanAndOfflineFromAConfigurationAndAnEmptyAddressIsRefused()
        {
            var configurer = new Configurer();
            var project = configurer.Model.Project;

            // Scan 127.0.0.1..127.0.0.1 on the first stand-in's port over the network card.
            AddDevices(configurer, (wizard, search) =>
            {
                var tcp = Choose(search, c => c.Title.StartsWith("Ethernet"), typeof(MxCommunicationTcp.MainCommunication));
                search.IsScanGroupSelected = true;
                var range = (MxCommunicationTcp.ViewModels.ScanNetworkViewModel) tcp.ScanContentControl.DataContext;
                range.IpAddressEndString = "127.0.0.1";
                range.IpAddressStartString = "127.0.0.1";
                ((MxCommunicationTcp.ViewModels.PortViewModel) tcp.PortContentControl.DataContext).IpPortString = MxStandIns.Port.ToString();
                Search(search);
                AddSelected(wizard);
            });
            var scanned = Assert.Single(project.Devices);
            Assert.Equal("MX-210", scanned.DeviceName);
            Assert.Equal("127.0.0.1:" + MxStandIns.Port, scanned.DeviceCommunication.Address);

            // Find at an empty address: the address view model refuses it and the search can't start.
            AddDevices(configurer, (wizard, search) =>
            {
                var tcp = Choose(search, c => c.Title.StartsWith("Ethernet"), typeof(MxCommunicationTcp.MainCommunication));
                search.IsFindGroupSelected = true;
                var address = (MxCommunicationTcp.ViewModels.FindDeviceViewModel) tcp.FindDeviceContentControl.DataContext;
                address.IpAddressString = "";
                Assert.Equal(Resources.IpValueError, address.Error);
                Assert.False(search.SearchCommand.CanExecute(null));
            });

            // Offline: the configuration package, from the offline channel.
            AddDevices(configurer, (wizard, search) =>
            {
                var offline = Choose(search, c => c.Title == Resources.OfflineChannel, typeof(OfflineCommunication.MainOfflineCommunication));
                var configurations = (OfflineCommunication.InfrastructureLayer.Adapters.ViewModels.OfflineViewModel) offline.CommonProtocolView.DataContext;
                configurations.SelectedConfiguration = configurations.DisplayedDeviceConfigs.First(c => c.Name == MxStandIns.PackageName);
                Search(search);
                AddSelected(wizard);
            });
            Assert.Equal(2, project.Devices.Count());
            var added = project.Devices.Last();
            Assert.Equal(MxStandIns.PackageName, added.DeviceName);
            Assert.Equal("MxHddDeviceCommunication", added.DeviceCommunication.GetType().Name);
            Assert.Equal(2, configurer.ViewModel.DevicesWithoutGroup.Count);

            // Find at address 2 on a serial port (022). Under Mono the dialog can't list the serial
            // ports (022's Channels asks WMI, which Mono lacks), so the dialog is made as its button
            // makes it, less the search pane, and 022's find view model gets the address as the
            // search pane would pass the chosen port.
            configurer = new Configurer("MxCommunicationRS.dll");
            var wizard = ViewModelSource.Create(() => new AddDeviceMainViewModel(configurer.Model.Project, configurer.ViewModel));
            wizard.DevicesViewModel = ViewModelSource.Create(() => new DevicesSelectionViewModel(wizard));
            var rs = configurer.Model.Communications.OfType<MxCommunicationRS.MainCommunication>().Single();
            ((MxCommunicationRS.ViewModels.MainViewModel) rs.FindDeviceContentControl.DataContext).FindAddress = "2";
            Assert.True(rs.CanSearchDevice);
            wizard.AddDevice(rs.FindDeviceAsync(_devices.RtuChannel, "", CancellationToken.None).Result);
            AddSelected(wizard);
            var found = Assert.Single(configurer.Model.Project.Devices);
            Assert.Equal(("MX-210", $"2 ({_devices.RtuPort})"), (found.DeviceName, found.DeviceCommunication.Address));
        }
    }
}
