/*
 * Runs the configurer's device jobs end to end against simulated Modbus devices. MxStandIns is an
 * xUnit collection fixture: it builds one Mx program image, writes it out as a device description
 * and as an offline configuration package, and starts two TCP devices and one serial device on a
 * socat pty pair. DeviceJobTests gets that fixture through its constructor. Its helpers drive the
 * configurer's own view models (the add-devices dialog, ribbon buttons, context menus and dialog
 * callbacks) and then check the project, the watch and the simulated registers. The tests share
 * the fixture's devices and folder, so a test that writes registers uses a device of its own.
 */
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
        /// <summary>
        /// Tests in other classes find this collection by this name, so the definition and the
        /// fixture share one constant.
        /// </summary>
        public const string Collection = "Mx stand-ins";
        /// <summary>
        /// The first TCP device listens here and the second on Port + 1; tests use both numbers to
        /// tell which device answered.
        /// </summary>
        public const int Port = 16200;
        /// <summary>
        /// This name has to match both the Name attribute written into the .owencfg file and the
        /// offline test's filter on DisplayedDeviceConfigs.
        /// </summary>
        public const string PackageName = "MX-210 v1.04";
        /// <summary>
        /// Every device started here is added to this list so that Dispose can shut all of them
        /// down, the serial one included.
        /// </summary>
        private readonly List<IDisposable> _devices = new List<IDisposable>();
        /// <summary>
        /// The socat process that holds the pty pair open; Dispose kills it after the devices have
        /// stopped.
        /// </summary>
        private readonly Process _pair;

        public MxStandIns()
        {
            // A fresh GUID folder per fixture, so files left by one run never mix with the next.
            Folder = Path.Combine("/tmp/s17a", Guid.NewGuid().ToString("N"));
            var image = new MxImage();
            // Two folders with one parameter each: Address is an unsigned 2-byte value at register
            // 0x10 (16) with default 1, and Setpoint is a 4-byte float at 0x20 (32) with default
            // 12.5. These defaults are the values a project shows before any read.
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
            // The package folder is created before the static path is pointed at it and before its
            // files are written.
            Directory.CreateDirectory(package);
            // Reflection points the static AutoDetectionDevicesConfigurationPath at this run's
            // AutoDetection folder, so the offline channel lists the package written below and
            // nothing else.
            typeof(Jalmenex.Configuration.Default).GetField(nameof(Jalmenex.Configuration.Default.AutoDetectionDevicesConfigurationPath))
                .SetValue(null, Path.Combine(Folder, "AutoDetection"));
            // The .owencfg file refers to this image through its relative Path attribute, so both
            // files sit in the same version folder.
            File.WriteAllBytes(Path.Combine(package, "program.bin"), program);
            File.WriteAllLines(Path.Combine(package, PackageName + ".owencfg"), new[]
            {
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>",
                $"<Package UniqueId=\"{Guid.NewGuid()}\" Name=\"{PackageName}\" Version=\"1.04\" Path=\"program.bin\" Hash=\"hash\" />"
            });
            // device.mx names program.bin by relative path, so LoadMx finds this copy beside it.
            File.WriteAllBytes(Path.Combine(Folder, "program.bin"), CryptoHelper.Encrypt(program, ""));
            File.WriteAllLines(Path.Combine(Folder, "device.mx"), new[]
                {"name MX-210", "version 1.04", "factory 1234567", "protocol 4", "program program.bin"});
            // Address 7, Setpoint 20.5
            File.WriteAllLines(Path.Combine(Folder, "registers.txt"), new[] {"holding 16 7", "holding 32 0", "holding 33 16804"});
            // Register 16 holds Address 7. Setpoint spans registers 32 and 33 with the low word
            // first, so 0 and 16804 together form the float bits that read back as 20.5.
            First = Start(Port, "registers.txt");
            // Address 9, Setpoint 20.5
            File.WriteAllLines(Path.Combine(Folder, "second.txt"), new[] {"holding 16 9", "holding 32 0", "holding 33 16804"});
            // The second device differs only in Address (9), which lets the replace-connection
            // test see which device it reached.
            Second = Start(Port + 1, "second.txt");
            // Unit 2 on one end of a socat pty pair; the configurer opens the other end.
            RtuPort = Path.Combine(Folder, "rtu");
            // Two linked ptys are created in raw mode without echo: the configurer opens RtuPort
            // and the device serves the -device end.
            _pair = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={RtuPort} pty,raw,echo=0,link={RtuPort}-device") {UseShellExecute = false});
            // socat creates the links asynchronously. This waits up to 50 × 100 ms for both to
            // exist, then carries on even if they do not.
            for (var i = 0; i < 50 && !(File.Exists(RtuPort) && File.Exists(RtuPort + "-device")); i++)
                Thread.Sleep(100);
            // The serial device reads the same registers.txt as First (Address 7, Setpoint 20.5),
            // but answers as unit 2.
            Rtu = new ModbusDeviceStandIn(Path.Combine(Folder, "registers.txt"), 2);
            Rtu.LoadMx(Path.Combine(Folder, "device.mx"));
            Rtu.StartSerial(RtuPort + "-device", 115200);
            _devices.Add(Rtu);
        }

        /// <summary>
        /// The path the configurer opens. The first test links a name under /dev to this path, and
        /// RtuChannel is built from it.
        /// </summary>
        public string RtuPort { get; }

        public ModbusDeviceStandIn Rtu { get; }

        /// <summary>The channel the configurer lists for a serial port (its constructor is private).</summary>
        public SerialPortChannel RtuChannel => (SerialPortChannel) Activator.CreateInstance(typeof(SerialPortChannel),
            BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] {RtuPort, RtuPort, RtuPort, (byte) 255}, null);

        /// <summary>
        /// The root of this fixture's files; tests also write their own register files and project
        /// files here.
        /// </summary>
        public string Folder { get; }

        public ModbusDeviceStandIn First { get; }

        public ModbusDeviceStandIn Second { get; }

        /// <summary>
        /// Builds a TCP device from the given register file and the shared device.mx, starts it on
        /// the port and keeps it for disposal.
        /// </summary>
        private ModbusDeviceStandIn Start(int port, string registers)
        {
            var device = new ModbusDeviceStandIn(Path.Combine(Folder, registers));
            device.LoadMx(Path.Combine(Folder, "device.mx"));
            device.StartTcp(port);
            _devices.Add(device);
            return device;
        }

        /// <summary>
        /// The devices are disposed first so none of them is still using the pty when socat is
        /// killed.
        /// </summary>
        public void Dispose()
        {
            _devices.ForEach(d => d.Dispose());
            _pair.Kill();
        }
    }

    /// <summary>
    /// xUnit creates one MxStandIns for every test class in this collection, runs those tests one
    /// at a time and disposes it after the last.
    /// </summary>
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
        internal static void AddDevices(Configurer configurer, Action<AddDeviceMainViewModel, DevicesSearchViewModel> inDialog)
        {
            // The callback must be in place before the button is pressed, because the dialog calls
            // it while opening. Returning null is the dialog's result.
            configurer.User.InDialog = vm =>
            {
                var wizard = (AddDeviceMainViewModel) vm;
                inDialog(wizard, (DevicesSearchViewModel) wizard.SearchViewModel);
                return null;
            };
            // The first device ribbon button opens the add-devices wizard, which hands itself to
            // InDialog.
            ProjectTests.Press(configurer.ViewModel.ToolbarDeviceItems[0]);
        }

        internal static void Search(DevicesSearchViewModel search)
        {
            // The assertion makes a disabled search fail here instead of doing nothing; the search
            // is then awaited synchronously so its results exist when the next line runs.
            Assert.True(search.SearchCommand.CanExecute(null));
            ((AsyncCommand) search.SearchCommand).ExecuteAsync().Wait();
        }

        internal static void AddSelected(AddDeviceMainViewModel wizard)
        {
            // Polls up to 5 s for the scan to report a device, then runs AddDevicesCommand whether
            // or not one arrived. An empty result shows up later as a failed count assertion.
            var selection = (DevicesSelectionViewModel) wizard.DevicesViewModel;
            // Scanned devices arrive through the scan's progress reports.
            for (var i = 0; i < 50 && !selection.GridViewModel.FoundedDevices.Any(); i++)
                Thread.Sleep(100);
            ((AsyncCommand) selection.AddDevicesCommand).ExecuteAsync().Wait();
        }

        /// <summary>The channel (network card, serial port, offline) and the protocol chosen in the dialog.</summary>
        internal static ICommunication Choose(DevicesSearchViewModel search, Func<CommunicationChannel, bool> channel, Type protocol)
        {
            // First throws if no channel matches the predicate, and Single throws unless exactly
            // one protocol is of the given type.
            search.SelectedChannel = search.Channels.First(channel);
            search.SelectedProtocol = search.Protocols.Single(p => p.GetType() == protocol);
            return search.SelectedProtocol;
        }

        [Fact]
        public void DevicesAreAddedByScanAndOfflineFromAConfigurationAndAnEmptyAddressIsRefused()
        {
            // One configurer is reused for the first three dialogs, so their device counts add up:
            // 1 after the scan, still 1 after the refused find, 2 after the offline add.
            var configurer = new Configurer();
            var project = configurer.Model.Project;

            // Scan 127.0.0.1..127.0.0.1 on the first stand-in's port over the network card.
            AddDevices(configurer, (wizard, search) =>
            {
                // The network card is picked by a title prefix, because the rest of its title
                // depends on the machine.
                var tcp = Choose(search, c => c.Title.StartsWith("Ethernet"), typeof(MxCommunicationTcp.MainCommunication));
                search.IsScanGroupSelected = true;
                var range = (MxCommunicationTcp.ViewModels.ScanNetworkViewModel) tcp.ScanContentControl.DataContext;
                range.IpAddressEndString = "127.0.0.1";
                // The scan covers a single address: start and end are both 127.0.0.1.
                range.IpAddressStartString = "127.0.0.1";
                ((MxCommunicationTcp.ViewModels.PortViewModel) tcp.PortContentControl.DataContext).IpPortString = MxStandIns.Port.ToString();
                Search(search);
                AddSelected(wizard);
            });
            var scanned = Assert.Single(project.Devices);
            Assert.Equal("MX-210", scanned.DeviceName);
            // A scanned TCP device is addressed as "ip:port".
            Assert.Equal("127.0.0.1:" + MxStandIns.Port, scanned.DeviceCommunication.Address);

            // Find at an empty address: the address view model refuses it and the search can't start.
            AddDevices(configurer, (wizard, search) =>
            {
                var tcp = Choose(search, c => c.Title.StartsWith("Ethernet"), typeof(MxCommunicationTcp.MainCommunication));
                search.IsFindGroupSelected = true;
                var address = (MxCommunicationTcp.ViewModels.FindDeviceViewModel) tcp.FindDeviceContentControl.DataContext;
                // Clearing the address sets the view model's validation Error to the IP error
                // resource, and that error disables SearchCommand.
                address.IpAddressString = "";
                Assert.Equal(Resources.IpValueError, address.Error);
                Assert.False(search.SearchCommand.CanExecute(null));
            });

            // Offline: the configuration package, from the offline channel.
            AddDevices(configurer, (wizard, search) =>
            {
                var offline = Choose(search, c => c.Title == Resources.OfflineChannel, typeof(OfflineCommunication.MainOfflineCommunication));
                var configurations = (OfflineCommunication.InfrastructureLayer.Adapters.ViewModels.OfflineViewModel) offline.CommonProtocolView.DataContext;
                // First throws if the package written by the fixture is not among the offline
                // configurations.
                configurations.SelectedConfiguration = configurations.DisplayedDeviceConfigs.First(c => c.Name == MxStandIns.PackageName);
                Search(search);
                AddSelected(wizard);
            });
            Assert.Equal(2, project.Devices.Count());
            var added = project.Devices.Last();
            Assert.Equal(MxStandIns.PackageName, added.DeviceName);
            // An offline device gets its own communication class, compared by type name.
            Assert.Equal("MxHddDeviceCommunication", added.DeviceCommunication.GetType().Name);
            // Both devices end up ungrouped in the main window's list.
            Assert.Equal(2, configurer.ViewModel.DevicesWithoutGroup.Count);

            // Find at address 2 on a serial port (022) chosen in the dialog among the ports 022 lists
            // (its WMI query answered by the System.Management stand-in beside the tests). Mono lists
            // only /dev/ttyS*, /dev/ttyUSB* and /dev/ttyACM*, so the pty is linked there for this find.
            var listed = "/dev/ttyUSB-fenle-" + MxStandIns.Port;
            // Removes a link left over from an interrupted run, since ln fails if the name already
            // exists.
            File.Delete(listed);
            // The link is what makes the pty appear under a title the channel list can match.
            Process.Start("ln", $"-s {_devices.RtuPort} {listed}").WaitForExit();
            try
            {
                // A fresh configurer that also loads MxCommunicationRS.dll, so the assertions
                // below see only the serial device.
                configurer = new Configurer("MxCommunicationRS.dll");
                AddDevices(configurer, (wizard, search) =>
                {
                    var rs = Choose(search, c => c.Title == listed, typeof(MxCommunicationRS.MainCommunication));
                    search.IsFindGroupSelected = true;
                    ((MxCommunicationRS.ViewModels.MainViewModel) rs.FindDeviceContentControl.DataContext).FindAddress = "2";
                    Search(search);
                    AddSelected(wizard);
                });
            }
            finally
            {
                // The link is removed even if the add fails, so the next run can create it again.
                File.Delete(listed);
            }
            var found = Assert.Single(configurer.Model.Project.Devices);
            // A serial device is addressed as "unit (port)", here unit 2 on the linked name.
            Assert.Equal(("MX-210", $"2 ({listed})"), (found.DeviceName, found.DeviceCommunication.Address));
        }

        /// <summary>022 with the Modbus address typed into its find view.</summary>
        private static ICommunication RsAt(Configurer configurer, string address)
        {
            // Single throws unless the configurer loaded exactly one MxCommunicationRS
            // communication.
            var rs = configurer.Model.Communications.OfType<MxCommunicationRS.MainCommunication>().Single();
            ((MxCommunicationRS.ViewModels.MainViewModel) rs.FindDeviceContentControl.DataContext).FindAddress = address;
            return rs;
        }

        /// <summary>021 with the address and port typed into its find view.</summary>
        internal static ICommunication TcpAt(Configurer configurer, int port)
        {
            var tcp = configurer.Model.Communications.OfType<MxCommunicationTcp.MainCommunication>().Single();
            ((MxCommunicationTcp.ViewModels.FindDeviceViewModel) tcp.FindDeviceContentControl.DataContext).IpAddressString = "127.0.0.1";
            ((MxCommunicationTcp.ViewModels.PortViewModel) tcp.PortContentControl.DataContext).IpPortString = port.ToString();
            return tcp;
        }

        /// <summary>
        /// The add-devices dialog made as its button makes it, less the search pane (the pty is not among the
        /// ports it lists); the device found as the pane's find does, then added.
        /// </summary>
        private static void FoundAndAdded(Configurer configurer, ICommunication protocol, CommunicationChannel channel)
        {
            // ViewModelSource.Create builds the DevExpress POCO view models, with the project and
            // main view model the ribbon button would pass.
            var wizard = ViewModelSource.Create(() => new AddDeviceMainViewModel(configurer.Model.Project, configurer.ViewModel));
            wizard.DevicesViewModel = ViewModelSource.Create(() => new DevicesSelectionViewModel(wizard));
            Assert.True(protocol.CanSearchDevice);
            // The find runs synchronously through Result. The TCP find ignores the channel (null
            // here), while the serial find gets RtuChannel.
            wizard.AddDevice(protocol.FindDeviceAsync(channel, "", CancellationToken.None).Result);
            // AddSelected's wait finds the device at once because AddDevice has already put it in
            // the grid.
            AddSelected(wizard);
        }

        [Fact]
        public void AProjectWithDevicesOfTwoProtocolsIsSavedAndOpenedBackEqual()
        {
            var configurer = new Configurer("MxCommunicationRS.dll");
            var model = configurer.Model;
            // The TCP device comes first and the serial one second; the expected string and the
            // later index selection depend on that order.
            FoundAndAdded(configurer, TcpAt(configurer, MxStandIns.Port), null);
            FoundAndAdded(configurer, RsAt(configurer, "2"), _devices.RtuChannel);
            // Renaming only the last device shows that a user name survives the save and reopen.
            model.Project.Devices.Last().UserDeviceName = "Pump (MX-210)";
            // Each parameter with its communication id (which paste matches values by).
            string Shown(Project project) => string.Join("; ", project.Devices.Select(d => $"{d.UserDeviceName} {d.DeviceCommunication.GetType().Name} " +
                $"{d.DeviceCommunication.Address} " + string.Join(",", d.AllDeviceParameters.Select(p => $"{p.Name}#{p.GetCommunicationId()}={p.Value}"))));
            // Taken before saving; the reopened project must produce the same text, ids and
            // default values included.
            var before = Shown(model.Project);
            Assert.Equal($"MX-210 MxTcpDeviceCommunication 127.0.0.1:{MxStandIns.Port} Address#6=1,Setpoint#14=12.5; " +
                $"Pump (MX-210) MxRsDeviceCommunication 2 ({_devices.RtuPort}) Address#6=1,Setpoint#14=12.5", before);

            // The file takes the project extension from resources, so the open dialog's filter
            // accepts it.
            var path = Path.Combine(_devices.Folder, "two" + Resources.ProjectFileExtension);
            configurer.User.FileToPick = path;
            // FileToPick answers the file dialog. File button 3 writes the project there, button 0
            // empties it (asserted next), and button 1 opens the picked file again.
            ProjectTests.Press(configurer.ViewModel.ToolbarFileItems[3]);
            ProjectTests.Press(configurer.ViewModel.ToolbarFileItems[0]);
            Assert.Empty(model.Project.Devices);
            ProjectTests.Press(configurer.ViewModel.ToolbarFileItems[1]);

            // Type, address, user name, parameter ids and values all come back unchanged after the
            // reopen.
            Assert.Equal(before, Shown(model.Project));
            Assert.Equal(2, configurer.ViewModel.DevicesWithoutGroup.Count);

            // The reopened devices read their values from the stand-ins (Address 7, Setpoint 20.5).
            Select(configurer, 0, 1);
            // Read on both selected devices: TCP and serial both serve registers.txt.
            ProjectTests.Press(Communication(configurer, 0));
            // The default text "=1,Setpoint#14=12.5" appears once per device, so Replace swaps
            // both to the read values 7 and 20.5.
            Assert.Equal(before.Replace("=1,Setpoint#14=12.5", "=7,Setpoint#14=20.5"), Shown(model.Project));
        }

        /// <summary>The configurer with the stand-ins on the ports found and added, the first selected.</summary>
        private static Configurer WithDevices(params int[] ports)
        {
            // A configurer without the serial plug-in; each port becomes a TCP device in the order
            // given.
            var configurer = new Configurer();
            foreach (var port in ports)
                FoundAndAdded(configurer, TcpAt(configurer, port), null);
            // Index 0 is selected because several context-menu and ribbon commands act on the
            // selection.
            Select(configurer, 0);
            return configurer;
        }

        /// <summary>The devices clicked in the main window's device list.</summary>
        private static void Select(Configurer configurer, params int[] indexes)
        {
            // Indexes refer to DevicesWithoutGroup, so an index past its count throws.
            var list = configurer.ViewModel.DevicesWithoutGroup;
            // A new collection replaces the selection, just as clicking in the list would.
            configurer.ViewModel.SelectedDevices = new System.Collections.ObjectModel.ObservableCollection<FenleLix.ViewModels.DeviceViewModel>(indexes.Select(i => list[i]));
        }

        /// <summary>A button of the device's context menu: group, place.</summary>
        private static FenleLix.ViewModels.MenuButtonViewModel Menu(Configurer configurer, int group, int place) =>
            configurer.ViewModel.DevicesWithoutGroup[0].DeviceContextMenu[group][place];

        [Fact]
        public void TheSelectedDevicesAreDeletedAfterTheUserSaysYes()
        {
            // Ports 16200 and 16201 give two devices that differ in address, so the survivor can
            // be told apart.
            var configurer = WithDevices(MxStandIns.Port, MxStandIns.Port + 1);
            var model = configurer.Model;
            var second = model.Project.Devices.Last();
            // The second device's parameters go into the watch so the test can check that deleting
            // the device removes them.
            configurer.ViewModel.WatchVm.AddParameters(second.AllDeviceParameters, second);
            Select(configurer, 0, 1);

            // No: both stay.
            ProjectTests.Press(configurer.ViewModel.ToolbarDeviceItems[1]);
            // The default answer is not Yes, so the question is recorded and both devices stay.
            Assert.Equal(new[] {Resources.DeleteDevicesConfirmationTxt}, configurer.User.Questions);
            Assert.Equal(2, model.Project.Devices.Count());

            configurer.User.Answer = MessageResult.Yes;
            // Only the second device is selected for the real delete.
            Select(configurer, 1);
            ProjectTests.Press(configurer.ViewModel.ToolbarDeviceItems[1]);
            var left = Assert.Single(model.Project.Devices);
            Assert.Equal("127.0.0.1:" + MxStandIns.Port, left.DeviceCommunication.Address);
            // After the delete, the selection holds only the remaining device.
            Assert.Same(left, Assert.Single(configurer.ViewModel.SelectedDevices).Device);
            // Its parameters left the watch.
            Assert.Empty(model.Watch.CurrentWatchables);
        }

        /// <summary>A ribbon button of the communication group: 0 Read, 1 Write.</summary>
        private static FenleLix.ViewModels.MenuButtonViewModel Communication(Configurer configurer, int place) =>
            configurer.ViewModel.ToolbarCommunicationItems[place];

        /// <summary>The Setpoint float a stand-in holds (registers 32, 33: low word first).</summary>
        internal static float Setpoint(ModbusDeviceStandIn device) =>
            BitConverter.ToSingle(BitConverter.GetBytes(device.Value("holding", 32) | (uint) device.Value("holding", 33) << 16), 0);

        [Fact]
        public void OneDevicesValuesAreCopiedPastedIntoAnotherAndWrittenToIt()
        {
            // The second device: a stand-in of its own (Address 3, Setpoint 1.0), as the write changes it.
            File.WriteAllLines(Path.Combine(_devices.Folder, "target.txt"), new[] {"holding 16 3", "holding 32 0", "holding 33 16256"});
            // The target's own register file (Address 3, Setpoint 1.0) keeps the write away from
            // the shared devices. The using block stops it even if an assertion fails.
            using (var target = new ModbusDeviceStandIn(Path.Combine(_devices.Folder, "target.txt")))
            {
                target.LoadMx(Path.Combine(_devices.Folder, "device.mx"));
                // Port 16500 is kept clear of the fixture's 16200 and 16201.
                target.StartTcp(16500);
                var configurer = WithDevices(MxStandIns.Port, 16500);
                // Menu always reads the first list entry's context menu; group 1 place 1 is paste
                // and place 0 is copy.
                var paste = Menu(configurer, 1, 1);
                Select(configurer, 1);
                // Nothing has been copied yet, so paste is not offered.
                Assert.False(paste.Command.CanExecute(null));

                // The first device read (Address 7, Setpoint 20.5) and copied; paste is offered for the
                // second, whose parameters match the copied ones.
                Select(configurer, 0);
                // Read first, so the copy takes the device's values (7, 20.5) rather than the
                // defaults.
                ProjectTests.Press(Communication(configurer, 0));
                ProjectTests.Press(Menu(configurer, 1, 0));
                Select(configurer, 1);
                ProjectTests.Press(paste);
                var second = configurer.Model.Project.Devices.Last();
                // Paste matches parameters by communication id, and both devices share one image.
                Assert.Equal("Address=7,Setpoint=20.5", string.Join(",", second.AllDeviceParameters.Select(p => $"{p.Name}={p.Value}")));

                ProjectTests.Press(Communication(configurer, 1));
                // Write button 1 sends the pasted values. Setpoint combines register 32 with
                // register 33 shifted left by 16, so 20.5 must appear across both registers.
                Assert.Equal((7, 20.5f), (target.Value("holding", 16), Setpoint(target)));
            }
        }

        [Fact]
        public void ADevicesConnectionIsReplacedAndTheDeviceReadsBackThroughTheNewOne()
        {
            // The device starts on the first TCP device (Address 7) and is moved to the second
            // (Address 9).
            var configurer = WithDevices(MxStandIns.Port);
            var device = configurer.Model.Project.Devices.Single();
            // The Closed count is captured so the test can require exactly one dialog close.
            var closed = configurer.User.Closed;
            configurer.User.InDialog = vm =>
            {
                var replace = (ReplaceCommunicationViewModel) vm;
                replace.SelectedChannel = replace.Channels.First(c => c.Title.StartsWith("Ethernet"));
                var tcp = (MxCommunicationTcp.ViewModels.ReplaceCommunicationViewModel) replace.CommunicationView.DataContext;
                tcp.FindDevice.IpAddressString = "127.0.0.1";
                tcp.Port.IpPortString = (MxStandIns.Port + 1).ToString();
                ((AsyncCommand) replace.ReplaceCommand).ExecuteAsync().Wait();
                return null;
            };

            // Context-menu group 4, place 1 opens the replace-connection dialog.
            ProjectTests.Press(Menu(configurer, 4, 1));

            Assert.Equal("127.0.0.1:" + (MxStandIns.Port + 1), device.DeviceCommunication.Address);
            // The check on the new link finds the device: online, no notice, the dialog closed.
            Assert.True(device.IsDeviceOnline);
            Assert.Empty(configurer.User.Notifications);
            Assert.Equal(closed + 1, configurer.User.Closed);
            // Reads directly through the new communication; Address comes back as 9UL, the second
            // device's value.
            var values = device.DeviceCommunication.ReadParametersValues(device.AllDeviceParameters).Result;
            Assert.Equal(9UL, values.Single(p => p.Key.Name == "Address").Value);
        }

        [Fact]
        public void ARenamedDeviceKeepsItsNewNameInTheProjectAndTheWatch()
        {
            var configurer = WithDevices(MxStandIns.Port);
            var device = configurer.Model.Project.Devices.Single();
            var closed = configurer.User.Closed;
            // Watching the parameters first lets the test check that the watch takes up the new
            // name.
            configurer.ViewModel.WatchVm.AddParameters(device.AllDeviceParameters, device);
            configurer.User.InDialog = vm =>
            {
                var rename = (FenleLix.ViewModels.DeviceUserNameViewModel) vm;
                ((ISupportServices) rename).ServiceContainer.RegisterService(configurer.User);
                rename.DeviceUserName = "Boiler";
                rename.SetDeviceUserName();
                return null;
            };

            // Context-menu group 2, place 1 opens the rename dialog.
            ProjectTests.Press(Menu(configurer, 2, 1));

            // The entered name is stored with the device name appended in parentheses.
            Assert.Equal("Boiler (MX-210)", device.UserDeviceName);
            // Every watched parameter of the device now shows one source string: the new name and
            // the device address.
            Assert.Equal(new[] {"Boiler (MX-210) 127.0.0.1:" + MxStandIns.Port},
                configurer.Model.Watch.CurrentWatchables.Select(w => w.Source).Distinct());
            Assert.Equal(closed + 1, configurer.User.Closed);
        }
    }
}
