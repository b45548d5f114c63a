using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CommonFileConfigurationCommunication.Communications.Timeouts;
using HartDevice;
using JalmenexDevice;
using ModbusDevice;
using Xunit;

// The connection pool is static and shared by every test class.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalmenexHart.Tests
{
    /// <summary>
    /// A Jalmenex, a HART and a Modbus device stand-in, each on one end of a socat pty pair under
    /// /tmp/JalmenexHart.Tests; the tests talk to the other ends. Needs LD_PRELOAD of stubs/SerialLine.
    /// </summary>
    public sealed class Lines : IDisposable
    {
        private readonly Process[] _socat = new Process[3];

        public Lines()
        {
            // A loaded machine may answer slower than the 160 ms default.
            new JalmenexReadWriteTimeout {Value = 1000}.SaveChanges();
            Folder = Path.Combine("/tmp/JalmenexHart.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            JalmenexPort = Pair(0, "jalmenex");
            HartPort = Pair(1, "hart");
            ModbusPort = Pair(2, "modbus");
            File.WriteAllText(Path.Combine(Folder, "jalmenex.txt"), string.Join("\n",
                "dev 4D4B3131302D3232", // ASCII "MK110-22"
                "ver 56312E3035", // ASCII "V1.05"
                "r.oe 00", // Bool / enum byte
                "t.in 42C80000", // Float 100.0
                "a.in:2 01F4", // I, index 2: 500
                "clk 14061A0A1E00", // CLK_frm, binary: 2020-06-26 10:30:00
                "apl 00", // save-config command
                ""));
            File.WriteAllText(Path.Combine(Folder, "hart.txt"), string.Join("\n",
                "polling 0", "manufacturer 0x26", "devicetype 0xE2", "deviceid 0A0B0C", "unit 32", "pv 12.5",
                "current 4", "upper 100", "lower 0", "damping 0.5", "transfer 0", "alarm 0", ""));
            Jalmenex = new JalmenexDeviceStandIn(Path.Combine(Folder, "jalmenex.txt"), 16);
            Jalmenex.StartSerial(JalmenexPort + ".device");
            Hart = new HartDeviceStandIn(Path.Combine(Folder, "hart.txt"));
            Hart.StartSerial(HartPort + ".device");
            File.WriteAllText(Path.Combine(Folder, "modbus.txt"), "holding 16 0\nholding 17 7\n");
            Modbus = new ModbusDeviceStandIn(Path.Combine(Folder, "modbus.txt"), 3);
            Modbus.StartSerial(ModbusPort + ".device");
        }

        public string Folder { get; }

        /// <summary>The master's end of the Jalmenex device's line.</summary>
        public string JalmenexPort { get; }

        /// <summary>The master's end of the HART device's line.</summary>
        public string HartPort { get; }

        /// <summary>The master's end of the Modbus device's line.</summary>
        public string ModbusPort { get; }

        public JalmenexDeviceStandIn Jalmenex { get; }

        public ModbusDeviceStandIn Modbus { get; }

        public HartDeviceStandIn Hart { get; }

        private string Pair(int i, string name)
        {
            var master = Path.Combine(Folder, name);
            _socat[i] = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={master} pty,raw,echo=0,link={master}.device") {UseShellExecute = false});
            for (var n = 0; n < 50 && !(File.Exists(master) && File.Exists(master + ".device")); n++)
                Thread.Sleep(100);
            return master;
        }

        public void Dispose()
        {
            Jalmenex.Dispose();
            Hart.Dispose();
            Modbus.Dispose();
            foreach (var socat in _socat)
                socat.Kill();
        }
    }
}
