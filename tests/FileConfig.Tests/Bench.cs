using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Configurer.CommonObjects.CommunicationClasses;
using FileConfigurationCommunication;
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
            // The configurer's application: the plug-in's constructor hands its list to its
            // dispatcher (stubs/WindowsBase's, which runs the call on the caller's thread).
            new System.Windows.Application();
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

        /// <summary>The plug-in as the configurer's catalogue makes it: its constructor.</summary>
        public static MainCommunication Plugin() => new MainCommunication();

        public void Dispose()
        {
            Device.Dispose();
            _socat.Kill();
        }
    }
}
