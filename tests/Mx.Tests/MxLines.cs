/*
 * Sets up a ModbusDeviceStandIn from files written into a fresh folder under /tmp, serving Modbus
 * TCP and Modbus RTU over a socat pty pair. The constructor writes the encrypted program image,
 * the description file that names it and the register file, then loads the device from them in
 * that order. It then starts TCP and launches socat, and starts serial only after both pty links
 * have appeared. Image builds the parameter tree the program image encodes; Dispose stops the
 * device and then kills socat.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Helpers;
using ModbusDevice;
using Xunit;

// The connection pool is static and shared by every test class.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mx.Tests
{
    /// <summary>
    /// The Mx device stand-in, loaded from an Mx file and a register file as its program does,
    /// serving Modbus TCP on 127.0.0.1 and Modbus RTU on one end of a socat pty pair.
    /// </summary>
    public sealed class MxLines : IDisposable
    {
        public const int TcpPort = 15010;
        public const int EnumStrings = 0;
        private readonly Process _socat;

        public MxLines()
        {
            // A new GUID-named folder per instance keeps the files of separate runs apart.
            Folder = Path.Combine("/tmp/Mx.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(Path.Combine(Folder, "program.bin"), CryptoHelper.Encrypt(Image().Program(0x0301), ""));
            // program.bin is written before device.mx names it, and both exist before LoadMx reads
            // device.mx.
            File.WriteAllLines(Path.Combine(Folder, "device.mx"), new[]
                {"name MX-210", "version 1.04", "factory 1234567", "protocol 4", "program program.bin"});
            // Parameter registers: Address 7, Name "PLC", Setpoint 20.5, Gain 17.5, Offset -10,
            // Sensor 3, Temperature error code 0xF7, Limit 0.
            File.WriteAllLines(Path.Combine(Folder, "registers.txt"), new[]
            {
                "holding 16 7", "holding 17 19536", "holding 18 67"
            }.Concat(Enumerable.Range(19, 6).Select(r => $"holding {r} 0")).Concat(new[]
            {
                "holding 32 0", "holding 33 16804", "holding 34 175", "holding 35 65526", "holding 36 3",
                "holding 37 0", "holding 38 63232", "holding 48 0", "holding 49 0"
            }));

            // Register numbers follow the parameter addresses in Image. Address at 0x10 is
            // register 16, and the 16-byte Name fills the eight registers 17-24. The 4-byte
            // Setpoint at 0x20 takes 32 and 33, then come Gain 34, Offset 35, Sensor 36, and the
            // 4-byte Temperature at 37 and 38. With one fix-point place, Gain's 175 reads as 17.5.
            Device = new ModbusDeviceStandIn(Path.Combine(Folder, "registers.txt"));
            Device.LoadMx(Path.Combine(Folder, "device.mx"));
            Device.StartTcp(TcpPort);

            MasterPort = Path.Combine(Folder, "master");
            var devicePort = Path.Combine(Folder, "device");
            // socat joins two raw ptys with echo off and links them at MasterPort and the device
            // path; the device serves one end and tests open the other.
            _socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={MasterPort} pty,raw,echo=0,link={devicePort}") {UseShellExecute = false});
            // Waits at most 50 × 100 ms = 5 seconds for both links; the loop ends either way, and
            // StartSerial then runs on the device path.
            for (var i = 0; i < 50 && !(File.Exists(MasterPort) && File.Exists(devicePort)); i++)
                Thread.Sleep(100);
            Device.StartSerial(devicePort);
        }

        public string Folder { get; }

        public ModbusDeviceStandIn Device { get; }

        public string MasterPort { get; }

        /// <summary>
        /// Root "Device" (container 0x0100) with "Network" (0x0201: Address, Name) and "Measure"
        /// (0x0301: Setpoint, Gain, Offset, Sensor, Temperature).
        /// </summary>
        internal static MxImage Image(string deviceFolder = "Device")
        {
            // The Folder calls nest: whatever the lambda adds belongs to the folder being opened,
            // giving Device with Network and Measure beneath it.
            var image = new MxImage();
            // AddStrings returns a value that Sensor's StringValueNumber modificator stores as two
            // bytes, tying the enum to this string list.
            var strings = image.AddStrings("-", "Pt100", "Pt1000", "Ni100", "Off");
            image.Folder(0x0100, deviceFolder, () =>
            {
                image.Folder(0x0201, "Network", () =>
                {
                    image.Parameter(ValueTypes.Unsigned, 2, "Address", 0x10, MxImage.Mod(ModificatorsValues.DefaultValue, 1, 0));
                    image.Parameter(ValueTypes.String, 16, "Name", 0x11, MxImage.Mod(ModificatorsValues.DefaultValue, (byte) 'M', (byte) 'X'));
                });
                image.Folder(0x0301, "Measure", () =>
                {
                    image.Parameter(ValueTypes.Float, 4, "Setpoint", 0x20, MxImage.Mod(ModificatorsValues.DefaultValue, BitConverter.GetBytes(12.5f)));
                    // FixPointPosition 1 gives Gain one decimal place.
                    image.Parameter(ValueTypes.FixPointFloat, 2, "Gain", 0x22, MxImage.Mod(ModificatorsValues.DefaultValue, 150, 0),
                        MxImage.Mod(ModificatorsValues.FixPointPosition, 1));
                    image.Parameter(ValueTypes.Signed, 2, "Offset", 0x23, MxImage.Mod(ModificatorsValues.DefaultValue, 0xFB, 0xFF));
                    // MinValue 1 and MaxValue 3 bound the Sensor values.
                    image.Parameter(ValueTypes.Enum, 2, "Sensor", 0x24, MxImage.Mod(ModificatorsValues.DefaultValue, 2),
                        MxImage.Mod(ModificatorsValues.MinValue, 1), MxImage.Mod(ModificatorsValues.MaxValue, 3),
                        MxImage.Mod(ModificatorsValues.StringValueNumber, BitConverter.GetBytes((ushort) strings)));
                    image.Parameter(ValueTypes.Float, 4, "Temperature", 0x25, MxImage.Mod(ModificatorsValues.DesiredView, 3));
                });
            });
            return image;
        }

        public void Dispose()
        {
            // The device is stopped before socat is killed; the temp folder is left in place.
            Device.Dispose();
            _socat.Kill();
        }
    }
}
