using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using CommonFileConfigurationCommunication.Communications.Timeouts;
using Configurer.CommonObjects.CommunicationClasses;
using FileConfigurationCommunication;
using Jalmenex.Configuration;
using JalmenexDevice;
using ModbusDevice;
using Xunit;

// The description path is process-wide and the connection pool is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileConfig.Tests
{
    /// <summary>
    /// The description folders, written under a ModbusDevicesConfigurationPath of the tests' own,
    /// and a Modbus device stand-in (unit 5, registers from device.txt) and a Jalmenex one (address
    /// 5, the TC100 of Descriptions), each on one end of a socat pty pair; the plug-in talks to the
    /// other ends. Needs LD_PRELOAD of stubs/SerialLine.
    /// </summary>
    public sealed class Bench : IDisposable
    {
        public const byte DeviceAddress = 5;
        private readonly Process[] _socat;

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
            var folder = Path.Combine(Path.GetTempPath(), "FileConfig.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            MasterPort = Path.Combine(folder, "master");
            var devicePort = Path.Combine(folder, "device");
            JalmenexPort = Path.Combine(folder, "jalmenex");
            _socat = new[] {Pair(MasterPort, devicePort), Pair(JalmenexPort, JalmenexPort + ".device")};
            Device = new ModbusDeviceStandIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device.txt"), DeviceAddress);
            Device.StartSerial(devicePort);
            // A loaded machine may answer slower than the 160 ms default.
            new JalmenexReadWriteTimeout {Value = 1000}.SaveChanges();
            File.WriteAllText(Path.Combine(folder, "jalmenex.txt"), "dev 5443313030\nhard 0102\n"); // ASCII "TC100", U 258
            Jalmenex = new JalmenexDeviceStandIn(Path.Combine(folder, "jalmenex.txt"), DeviceAddress);
            Jalmenex.StartSerial(JalmenexPort + ".device");
        }

        private static Process Pair(string master, string device)
        {
            var socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={master} pty,raw,echo=0,link={device}") {UseShellExecute = false});
            for (var i = 0; i < 50 && !(File.Exists(master) && File.Exists(device)); i++)
                Thread.Sleep(100);
            return socat;
        }

        public static string Root { get; }

        public ModbusDeviceStandIn Device { get; }

        public string MasterPort { get; }

        public JalmenexDeviceStandIn Jalmenex { get; }

        /// <summary>The master's end of the Jalmenex device's line.</summary>
        public string JalmenexPort { get; }

        /// <summary>
        /// The channel of the pty as SerialPortChannel.GetSerialPortChannels makes one for a port that
        /// WMI does not list (under Mono System.Management is not implemented).
        /// </summary>
        public SerialPortChannel Channel => ChannelOf(MasterPort);

        public static SerialPortChannel ChannelOf(string port) => (SerialPortChannel) Activator.CreateInstance(typeof(SerialPortChannel),
            BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] {port, port, port, (byte) 255}, null);

        /// <summary>The plug-in as the configurer's catalogue makes it: its constructor.</summary>
        public static MainCommunication Plugin() => new MainCommunication();

        public void Dispose()
        {
            Device.Dispose();
            Jalmenex.Dispose();
            foreach (var socat in _socat)
                socat.Kill();
        }
    }
}
