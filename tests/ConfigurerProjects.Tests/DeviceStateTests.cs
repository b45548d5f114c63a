using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Helpers;
using Configurer.CommonObjects.ConfigurationClasses;
using DevExpress.Mvvm;
using FenleLix.ViewModels;
using FenleLix.ViewModels.AddDevicesViewModels;
using ModbusDevice;
using Mx.Tests;
using PluginsCommonAccessLibrary;
using Xunit;
using Resources = FenleLix.Localization.Properties.Resources;

namespace ConfigurerProjects.Tests
{
    /// <summary>
    /// An Mx device stand-in of its own per test on Modbus TCP at 127.0.0.1: root "Device" with
    /// "Measure" (Setpoint), its program encrypted with the password given.
    /// </summary>
    internal sealed class StandIn : IDisposable
    {
        private static int _nextPort = 16250;
        private readonly string _folder = Path.Combine("/tmp/s17b", Guid.NewGuid().ToString("N"));
        private readonly string _password;

        public StandIn(string password = "")
        {
            _password = password;
            Port = _nextPort++;
            Directory.CreateDirectory(_folder);
            File.WriteAllBytes(Path.Combine(_folder, "program.bin"), CryptoHelper.Encrypt(Program(false), password));
            File.WriteAllLines(Path.Combine(_folder, "device.mx"), new[] {"name MX-210", "version 1.04", "factory 1234567", "protocol 4", "program program.bin"});
            // Setpoint 20.5, Limit 0
            File.WriteAllLines(Path.Combine(_folder, "registers.txt"), new[] {"holding 32 0", "holding 33 16804", "holding 34 0", "holding 35 0"});
            Start();
        }

        public int Port { get; }

        public ModbusDeviceStandIn Device { get; private set; }

        /// <summary>The program; the changed one has a second parameter, Limit.</summary>
        private static byte[] Program(bool changed)
        {
            var image = new MxImage();
            image.Folder(0x0100, "Device", () => image.Folder(0x0301, "Measure", () =>
            {
                image.Parameter(ValueTypes.Float, 4, "Setpoint", 0x20);
                if (changed)
                    image.Parameter(ValueTypes.Float, 4, "Limit", 0x22);
            }));
            return image.Program(0x0301);
        }

        /// <summary>Another program is loaded into the device.</summary>
        public void ChangeProgram() => Device.SetMxProgram(CryptoHelper.Encrypt(Program(true), _password));

        public void Start()
        {
            Device = new ModbusDeviceStandIn(Path.Combine(_folder, "registers.txt"));
            Device.LoadMx(Path.Combine(_folder, "device.mx"));
            Device.StartTcp(Port);
        }

        public void Dispose() => Device.Dispose();
    }

    public class DeviceStateTests
    {
        private readonly string _folder = Path.Combine("/tmp/s17b", Guid.NewGuid().ToString("N"));

        public DeviceStateTests()
        {
            Directory.CreateDirectory(_folder);
        }

        /// <summary>
        /// The add-devices dialog (ribbon button) finds the device at 127.0.0.1 on the TCP plug-in;
        /// inGrid is what the user does with the found devices before pressing Add.
        /// </summary>
        internal static void Add(Configurer configurer, int port, Action<DeviceGridViewModel> inGrid = null) =>
            DeviceJobTests.AddDevices(configurer, (wizard, search) =>
            {
                DeviceJobTests.Choose(search, c => c.Title.StartsWith("Ethernet"), typeof(MxCommunicationTcp.MainCommunication));
                search.IsFindGroupSelected = true;
                DeviceJobTests.TcpAt(configurer, port);
                DeviceJobTests.Search(search);
                inGrid?.Invoke(((DevicesSelectionViewModel) wizard.DevicesViewModel).GridViewModel);
                DeviceJobTests.AddSelected(wizard);
            });

        /// <summary>The rows of a tree view the main region shows: name and how many devices' nodes each merges.</summary>
        private static string[] Rows(object region)
        {
            var treeView = region as ITreeView ?? (ITreeView) region.GetType().GetProperty("Content").GetValue(region);
            var rows = (IEnumerable) treeView.ViewModel.GetType().GetProperty("Nodes").GetValue(treeView.ViewModel);
            return rows.Cast<object>().Select(row => row.GetType().GetProperty("Name").GetValue(row) + ":" +
                                                      ((ICollection) row.GetType().GetProperty("Nodes").GetValue(row)).Count).ToArray();
        }

        [Fact]
        public void TheTreeShowsTheSelectedDeviceOrTheMergedTreeOfSeveral()
        {
            using (var first = new StandIn())
            using (var second = new StandIn())
            {
                var configurer = new Configurer();
                Add(configurer, first.Port);
                Add(configurer, second.Port);
                var devices = configurer.ViewModel.DevicesWithoutGroup;
                Assert.Equal(2, devices.Count);

                configurer.ViewModel.SelectedDevices = new ObservableCollection<DeviceViewModel> {devices[0]};
                Assert.Same(devices[0].PluginContentControl, configurer.ViewModel.MainRegionContentControl);
                Assert.Equal(new[] {"Measure:1", "Setpoint:1"}, Rows(configurer.ViewModel.MainRegionContentControl));

                configurer.ViewModel.SelectedDevices = new ObservableCollection<DeviceViewModel>(devices);
                Assert.Equal(new[] {"Measure:2", "Setpoint:2"}, Rows(configurer.ViewModel.MainRegionContentControl));
            }
        }

        [Fact]
        public void RebuildingTheTreeRereadsTheDevicesProgram()
        {
            using (var standIn = new StandIn())
            {
                var configurer = new Configurer();
                Add(configurer, standIn.Port);
                standIn.ChangeProgram();
                var device = Assert.Single(configurer.ViewModel.DevicesWithoutGroup);
                Assert.Equal(new[] {"Setpoint"}, device.Device.AllDeviceParameters.Select(p => p.Name));

                // F4, the context menu's "update the parameters tree".
                ProjectTests.Press(device.DeviceContextMenu.SelectMany(group => group).Single(button => button.KeyGesture == "F4"));

                var reread = Assert.Single(configurer.Model.Project.Devices);
                Assert.Equal(new[] {"Setpoint", "Limit"}, reread.AllDeviceParameters.Select(p => p.Name));
                Assert.Equal(20.5, Convert.ToDouble(reread.AllDeviceParameters.First().Value));
                Assert.Equal(new[] {"Measure:1", "Setpoint:1", "Limit:1"}, Rows(configurer.ViewModel.MainRegionContentControl));
            }
        }

        /// <summary>Waits for what the configurer does after a command returns (its project-open handler runs on).</summary>
        private static void Until(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        [Fact]
        public void TheOnlineCheckMarksAStoppedDeviceOfflineAndARestartedOneOnline()
        {
            using (var first = new StandIn())
            using (var second = new StandIn())
            {
                var configurer = new Configurer();
                Add(configurer, first.Port);
                Add(configurer, second.Port);
                configurer.User.FileToPick = Path.Combine(_folder, "line" + Resources.ProjectFileExtension);
                ProjectTests.Press(configurer.ViewModel.ToolbarFileItems[3]);

                // Opened with the first device stopped: the devices are checked in turn, the first
                // one is marked offline, the second one online.
                first.Dispose();
                ProjectTests.Press(configurer.ViewModel.ToolbarFileItems[1]);
                var devices = configurer.ViewModel.DevicesWithoutGroup;
                Until(() => devices[1].Device.IsDeviceOnline);
                Assert.True(devices[0].IsOffline);

                // Restarted: the first check after it may still meet the link the connection pool
                // kept to the stopped device (030 drops it then), so the project is opened again.
                first.Start();
                Until(() =>
                {
                    ProjectTests.Press(configurer.ViewModel.ToolbarFileItems[1]);
                    Thread.Sleep(500);
                    return !configurer.ViewModel.DevicesWithoutGroup[0].IsOffline;
                });
            }
        }

        [Fact]
        public void ADeviceWhoseProgramChangedIsShownInConflictAndResolvingItRereadsIt()
        {
            // The Mx configurations the plug-ins offer (group\model\version\package): the device's
            // new one, named by its factory number.
            var packages = typeof(Jalmenex.Configuration.Default).GetField(nameof(Jalmenex.Configuration.Default.AutoDetectionDevicesConfigurationPath));
            var installed = packages.GetValue(null);
            var package = Directory.CreateDirectory(Path.Combine(_folder, "AutoDetection", "ModulesAI", "MX-210", "1.05")).FullName;
            File.WriteAllLines(Path.Combine(package, "MX-210 v1.05.owencfg"), new[]
                {"<?xml version=\"1.0\" encoding=\"utf-8\"?>", "<Package Name=\"MX-210\" Version=\"1.05\" Path=\"program.bin\" Hash=\"1234567\" />"});
            packages.SetValue(null, Path.Combine(_folder, "AutoDetection"));
            using (var standIn = new StandIn())
            try
            {
                var configurer = new Configurer();
                Add(configurer, standIn.Port);
                configurer.User.FileToPick = Path.Combine(_folder, "line" + Resources.ProjectFileExtension);
                ProjectTests.Press(configurer.ViewModel.ToolbarFileItems[3]);

                // Another program, and with it another version, is loaded into the device; the
                // project is opened again and its online check finds the difference.
                standIn.ChangeProgram();
                standIn.Device.SetMxString(0xF010, "1.05");
                ProjectTests.Press(configurer.ViewModel.ToolbarFileItems[1]);
                var device = Assert.Single(configurer.ViewModel.DevicesWithoutGroup);
                // The conflict status follows the device's flag on the check's thread.
                Until(() => device.IsConflicted && device.TopStatus is ConflictStatus);
                Assert.Null(device.PluginContentControl);
                // Its tree is not rebuilt (F4) while it is in conflict.
                Assert.False(device.DeviceContextMenu.SelectMany(group => group).Single(button => button.KeyGesture == "F4").Command.CanExecute(null));

                // A click on the device opens the conflict popup; the user replaces the device by
                // the one it is now and confirms.
                device.MousePressCommand.Execute(null);
                Assert.True(configurer.ViewModel.IsConflictPopupOpen);
                Assert.True(configurer.ViewModel.IsConflictDeviceCfgFound);
                Assert.Equal("MX-210, " + Resources.VersionTxt + ": 1.05", configurer.ViewModel.ConflictDeviceName);
                configurer.ViewModel.IsConflictResolutionByFlashing = false;
                configurer.ViewModel.IsConflictResolutionByReplace = true;
                configurer.User.Answer = MessageResult.Yes;
                ((AsyncCommand) configurer.ViewModel.ConflictPopupOkCommand).ExecuteAsync().Wait();

                var reread = Assert.Single(configurer.Model.Project.Devices);
                Assert.NotSame(device.Device, reread);
                Assert.Equal(new[] {"Setpoint", "Limit"}, reread.AllDeviceParameters.Select(p => p.Name));
                Assert.False(reread.IsDeviceConflict);
                Assert.False(configurer.ViewModel.IsConflictPopupOpen);
            }
            finally
            {
                packages.SetValue(null, installed);
            }
        }

        [Fact]
        public void AProtectedDeviceIsUnlockedWithTheRightPasswordAndAWrongOneIsRefused()
        {
            using (var standIn = new StandIn("secret"))
            {
                var configurer = new Configurer();
                Add(configurer, standIn.Port, grid =>
                {
                    // Found without its tree; selecting it opens the password popup.
                    Assert.Empty(Assert.Single(grid.FoundedDevices).Device.AllDeviceParameters);
                    foreach (var password in new[] {"wrong", "secret"})
                    {
                        grid.SelectedDevice = grid.FoundedDevices.Single();
                        grid.DataGridSelectionChangedCommand.Execute(null);
                        Assert.True(grid.IsPasswordPopupOpen);
                        grid.DevicePassword = password;
                        ((AsyncCommand) grid.PopupOkCommand).ExecuteAsync().Wait();
                        Assert.False(grid.IsPasswordPopupOpen);
                        if (password == "wrong")
                        {
                            var refused = Assert.IsType<NotificationViewModel>(Assert.Single(configurer.User.Notifications));
                            Assert.Equal(Resources.IncorrectPasswordInputTxt, refused.Message);
                            Assert.Empty(Assert.Single(grid.FoundedDevices).Device.AllDeviceParameters);
                        }
                    }
                });

                Assert.Single(configurer.User.Notifications);
                var device = Assert.Single(configurer.Model.Project.Devices);
                Assert.Equal(new[] {"Setpoint"}, device.AllDeviceParameters.Select(p => p.Name));
                Assert.Empty(device.Statuses);

                // Saved and opened again, it is locked: selecting it opens the main window's password popup.
                configurer.User.FileToPick = Path.Combine(_folder, "locked" + Resources.ProjectFileExtension);
                ProjectTests.Press(configurer.ViewModel.ToolbarFileItems[3]);
                ProjectTests.Press(configurer.ViewModel.ToolbarFileItems[1]);
                var view = Assert.Single(configurer.ViewModel.DevicesWithoutGroup);
                Assert.True(view.IsLocked);
                configurer.ViewModel.SelectedDevices = new System.Collections.ObjectModel.ObservableCollection<DeviceViewModel>(new[] {view});
                Assert.True(configurer.ViewModel.IsPasswordPopupOpen);
                configurer.ViewModel.DevicePassword = "wrong";
                configurer.ViewModel.PopupOkCommand.Execute(null);
                Assert.True(configurer.ViewModel.IsPasswordPopupOpen && configurer.ViewModel.IsLastPasswordIncorrect && view.IsLocked);
                configurer.ViewModel.DevicePassword = "secret";
                configurer.ViewModel.PopupOkCommand.Execute(null);
                Assert.False(configurer.ViewModel.IsPasswordPopupOpen || configurer.ViewModel.IsLastPasswordIncorrect || view.IsLocked);
                Assert.NotNull(view.PluginContentControl);
            }
        }
    }
}
