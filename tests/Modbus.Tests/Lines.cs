using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ModbusDevice;
using Xunit;

// The connection pool is static and shared by every test class.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Modbus.Tests
{
    /// <summary>
    /// A Modbus device stand-in on TCP (127.0.0.1) and on one end of a socat pty pair; the tests
    /// talk to the other end. The process needs LD_PRELOAD of stubs/SerialLine (see tests/run.sh).
    /// </summary>
    public sealed class Lines : IDisposable
    {
        private readonly Process _socat;

        public Lines()
        {
            var folder = Path.Combine(Path.GetTempPath(), "modbus-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            MasterPort = Path.Combine(folder, "master");
            var devicePort = Path.Combine(folder, "device");
            _socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={MasterPort} pty,raw,echo=0,link={devicePort}") {UseShellExecute = false});
            for (var i = 0; i < 50 && !(File.Exists(MasterPort) && File.Exists(devicePort)); i++)
                Thread.Sleep(100);
            Device = new ModbusDeviceStandIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device.txt"));
            TcpPort = Device.StartTcp();
            Device.StartSerial(devicePort);
        }

        public ModbusDeviceStandIn Device { get; }

        public int TcpPort { get; }

        public string MasterPort { get; }

        public void Dispose()
        {
            Device.Dispose();
            _socat.Kill();
        }
    }
}
