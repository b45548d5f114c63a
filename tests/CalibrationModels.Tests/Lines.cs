using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ModbusDevice;
using Xunit;

// The connection pool is static and shared by every test class.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalibrationModels.Tests
{
    /// <summary>
    /// A calibratable Modbus device (the stand-in) answering its name, version and factory id in
    /// the identification registers, on TCP 127.0.0.1 and on one end of a socat pty pair under
    /// /tmp/CalibrationModels.Tests. The process needs LD_PRELOAD of stubs/SerialLine (see tests/run.sh).
    /// </summary>
    public sealed class Lines : IDisposable
    {
        public const string DeviceName = "TRM210";
        public const string DeviceVersion = "V2.13";
        public const string FactoryId = "1234567";

        private readonly Process _socat;

        public Lines()
        {
            var folder = Path.Combine("/tmp/CalibrationModels.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            MasterPort = Path.Combine(folder, "master");
            var devicePort = Path.Combine(folder, "device");
            _socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={MasterPort} pty,raw,echo=0,link={devicePort}") {UseShellExecute = false});
            for (var i = 0; i < 50 && !(File.Exists(MasterPort) && File.Exists(devicePort)); i++)
                Thread.Sleep(100);

            var registers = Path.Combine(folder, "device.txt");
            File.WriteAllLines(registers, TextRegisters(0xF000, DeviceName)
                .Concat(TextRegisters(0xF010, DeviceVersion))
                .Concat(TextRegisters(0xF074, FactoryId))
                .Concat(new[] {"holding 20 0", "holding 21 0", "inputregister 5 4321"}));
            Device = new ModbusDeviceStandIn(registers);
            for (var port = 15100; TcpPort == 0; port++)
            {
                try
                {
                    TcpPort = Device.StartTcp(port);
                }
                catch (System.Net.Sockets.SocketException) when (port < 15199)
                {
                }
            }
            Device.StartSerial(devicePort, 115200);
        }

        public ModbusDeviceStandIn Device { get; }

        public int TcpPort { get; }

        public string MasterPort { get; }

        /// <summary>16 registers from the address holding the text, two characters a register, the first in the low byte.</summary>
        private static string[] TextRegisters(int address, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text.PadRight(32, '\0'));
            return Enumerable.Range(0, 16).Select(i => $"holding {address + i} {bytes[2 * i] | (bytes[2 * i + 1] << 8)}").ToArray();
        }

        public void Dispose()
        {
            Device.Dispose();
            _socat.Kill();
        }
    }
}
