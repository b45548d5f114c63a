using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using System.Threading;
using CommonFileConfigurationCommunication.ViewModels;
using Configurer.CommonObjects.CommunicationClasses;
using DevExpress.Mvvm.POCO;
using FileConfigurationCommunication;
using FileConfigurationCommunication.ApplicationLayer.Services;
using FileConfigurationCommunication.InfrastructureLayer.Repositories;
using FileConfigurationCommunication.InfrastructureLayer.Services;
using FileConfigurationCommunication.InfrastructureLayer.ViewModels;
using Jalmenex.Configuration;
using ModbusDevice;
using Xunit;

// The description path is process-wide and the connection pool is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileConfig.Tests
{
    /// <summary>
    /// The description folders, written under a ModbusDevicesConfigurationPath of the tests' own,
    /// and a Modbus device stand-in (unit 5, registers from device.txt) on one end of a socat pty
    /// pair; the plug-in talks to the other end. Needs LD_PRELOAD of stubs/SerialLine.
    /// </summary>
    public sealed class Bench : IDisposable
    {
        public const byte DeviceAddress = 5;
        private readonly Process _socat;

        static Bench()
        {
            AppDomain.CurrentDomain.AssemblyResolve += ContentControlStandIn;
            Root = Path.Combine(Path.GetTempPath(), "fileconfig-" + Guid.NewGuid().ToString("N"), "ModbusConfigurations");
            typeof(Default).GetField(nameof(Default.ModbusDevicesConfigurationPath)).SetValue(null, Root);
            Descriptions.Write(Root);
        }

        public Bench()
        {
            var folder = Path.Combine(Path.GetTempPath(), "issue13", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            MasterPort = Path.Combine(folder, "master");
            var devicePort = Path.Combine(folder, "device");
            _socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={MasterPort} pty,raw,echo=0,link={devicePort}") {UseShellExecute = false});
            for (var i = 0; i < 50 && !(File.Exists(MasterPort) && File.Exists(devicePort)); i++)
                Thread.Sleep(100);
            Device = new ModbusDeviceStandIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device.txt"), DeviceAddress);
            Device.StartSerial(devicePort);
        }

        public static string Root { get; }

        public ModbusDeviceStandIn Device { get; }

        public string MasterPort { get; }

        /// <summary>
        /// The channel of the pty as SerialPortChannel.GetSerialPortChannels makes one for a port that
        /// WMI does not list (under Mono System.Management is not implemented).
        /// </summary>
        public SerialPortChannel Channel => (SerialPortChannel) Activator.CreateInstance(typeof(SerialPortChannel),
            BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] {MasterPort, MasterPort, MasterPort, (byte) 255}, null);

        /// <summary>
        /// MainCommunication joined as its constructor joins it, less the steps that need WPF:
        /// FindDevices hands each description to Application.Current's dispatcher (here they are added
        /// directly) and the CommonProtocolControl and ReplaceView views are not created. The
        /// known-types list (a field initialiser) is not set.
        /// </summary>
        public static MainCommunication Plugin() => Plugin(typeof(MainCommunication));

        /// <summary>The plug-in as <see cref="Plugin()"/> joins it, made as the given (sub)type.</summary>
        public static MainCommunication Plugin(Type type)
        {
            var main = (MainCommunication) FormatterServices.GetUninitializedObject(type);
            var common = ViewModelSource.Create(() => new CommonProtocolViewModel(false));
            var find = ViewModelSource.Create(() => new FindViewModel(8, true));
            var scan = ViewModelSource.Create(() => new ScanNetworkViewModel(main, 8, true));
            var discover = new DiscoverConfigurationsService();
            var load = new LoadDeviceConfigurationServiceProxy(new LoadDeviceConfigurationService(), new DeviceConfigurationRepository());
            var construct = new ConstructDeviceService();
            var read = new ReadDeviceService();
            var valid = new DiscoverValidVersionDeviceService(common, load, construct);
            Set(main, "_commonViewModel", common);
            Set(main, "_findViewModel", find);
            Set(main, "_scanNetworkViewModel", scan);
            Set(main, "_discoverConfigurationsService", discover);
            Set(main, "_displayDeviceConfigurationsService", new DisplayDeviceConfigurationsService());
            Set(main, "_manualSearchDeviceService", new ManualSearchDeviceService(common, load, construct, read, valid));
            Set(main, "_autoSearchDeviceService", new AutoSearchDeviceService(common, new AutoDiscoverDeviceService(common, load), read, valid));
            foreach (var configuration in discover.DiscoverConfigurations())
                common.DeviceConfigs.Add(configuration);
            typeof(MainCommunication).GetProperty(nameof(MainCommunication.DeviceConfigurations))
                .SetValue(main, common.DeviceConfigs.Select(config => config.Configuration).ToList());
            main.AddressStart = scan.MinAddress;
            main.AddressEnd = scan.MaxAddress;
            return main;
        }

        private static void Set(MainCommunication main, string field, object value) =>
            typeof(MainCommunication).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, value);

        /// <summary>
        /// WPF does not load under Mono, and MainCommunication keeps its views in ContentControl
        /// properties, so the class cannot be laid out without that type: an empty ContentControl
        /// stands in for WPF's (no view is created in these tests).
        /// </summary>
        private static Assembly ContentControlStandIn(object sender, ResolveEventArgs args) =>
            args.Name.StartsWith("PresentationFramework,") ? PresentationFramework.Value : null;

        private static readonly Lazy<Assembly> PresentationFramework = new Lazy<Assembly>(() =>
        {
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
            assembly.DefineDynamicModule("PresentationFramework").DefineType("System.Windows.Controls.ContentControl", TypeAttributes.Public).CreateType();
            return assembly;
        });

        public void Dispose()
        {
            Device.Dispose();
            _socat.Kill();
        }
    }
}
