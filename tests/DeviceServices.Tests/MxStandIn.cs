/*
 * Builds an Mx device image in code, writes it to disk with register values and a device
 * description, and serves it over Modbus TCP on its own port. Each instance uses its own folder.
 * The constructor does everything in order: first the image, then the encrypted program file, the
 * registers file and the optional archive file. Last comes the description pointing to them, which
 * the Modbus device loads before it starts listening. Dispose stops only the device.
 */
using System;
using System.IO;
using System.Linq;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Helpers;
using Mx.Tests;
using ModbusDevice;
using Xunit;

// The connection pool is static and shared by every test class.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DeviceServices.Tests
{
    /// <summary>
    /// An Mx device stand-in of its own per test, loaded from an Mx file as its program does:
    /// root "Device" with "Measure" (Setpoint) and, when asked, the archive container 0x9F01
    /// (Period, factory value 30; Files; Volume; Archived) with an archive file, and the universal gateway
    /// container 0xA001 (Mode: Ethernet or RS-485 master; Route0..Route2, 64 characters each).
    /// </summary>
    internal sealed class MxStandIn : IDisposable
    {
        /// <summary>
        /// Static and only ever incremented, so each instance in a run gets the next port; the
        /// assembly attribute makes tests run one at a time.
        /// </summary>
        private static int _nextPort = 16100;

        public MxStandIn(string[] archive = null, bool gateway = false)
        {
            Port = _nextPort++;
            Folder = Path.Combine("/tmp/DeviceServices.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // Folders nest through callbacks: Device holds Measure and, when asked, Archive and
            // Gateway.
            var image = new MxImage();
            image.Folder(0x0100, "Device", () =>
            {
                image.Folder(0x0301, "Measure", () => image.Parameter(ValueTypes.Float, 4, "Setpoint", 0x20));
                if (archive != null)
                    image.Folder(0x9F01, "Archive", () =>
                    {
                        // Period is limited to 1 to 3600 and carries a default value modifier of
                        // 30.
                        Limits(image, "Period", 0x30, 1, 3600, MxImage.Mod(ModificatorsValues.DefaultValue, 30, 0));
                        Limits(image, "Files", 0x31, 1, 100);
                        Limits(image, "Volume", 0x32, 10, 1000);
                        image.Parameter(ValueTypes.Float, 4, "Archived", 0x33);
                    });
                if (gateway)
                    image.Folder(0xA001, "Gateway", () =>
                    {
                        // The mode names are added to the string table, and the enum parameter
                        // refers to them by the number returned here.
                        var modes = image.AddStrings("Ethernet master", "RS-485 master");
                        image.Parameter(ValueTypes.Enum, 2, "Mode", 0x40, MxImage.Mod(ModificatorsValues.MinValue, 0), MxImage.Mod(ModificatorsValues.MaxValue, 1),
                            MxImage.Mod(ModificatorsValues.StringValueNumber, BitConverter.GetBytes((ushort) modes)));
                        // Route i starts at 0x50 + 32 × i, giving 0x50, 0x70 and 0x90, each 64
                        // characters over 32 registers.
                        for (var i = 0; i < 3; i++)
                            image.Parameter(ValueTypes.String, 64, "Route" + i, (ushort) (0x50 + i * 32));
                    });
            });
            // Program is given 0x0301, the id of the Measure folder.
            File.WriteAllBytes(Path.Combine(Folder, "program.bin"), CryptoHelper.Encrypt(image.Program(0x0301), ""));
            // Initial values: Setpoint at 0x20 and 0x21; Period 60, Files 10 and Volume 100,
            // within their limits; Archived and Mode 0; and 96 zero registers from 0x50 to 0xAF
            // covering the three routes.
            File.WriteAllLines(Path.Combine(Folder, "registers.txt"), new[] {"holding 32 0", "holding 33 16804", "holding 48 60", "holding 49 10", "holding 50 100", "holding 51 0", "holding 52 0", "holding 64 0"}.Concat(Enumerable.Range(0x50, 96).Select(r => $"holding {r} 0")));
            var mx = new[] {"name MX-210", "version 1.04", "factory 1234567", "protocol 4", "program program.bin"};
            if (archive != null)
            {
                File.WriteAllLines(Path.Combine(Folder, "archive.txt"), archive);
                // The archive line is added only with archive rows, so without them the
                // description names no archive file.
                mx = mx.Concat(new[] {"archive archive.txt"}).ToArray();
            }
            File.WriteAllLines(Path.Combine(Folder, "device.mx"), mx);
            Device = new ModbusDeviceStandIn(Path.Combine(Folder, "registers.txt"));
            Device.LoadMx(Path.Combine(Folder, "device.mx"));
            Device.StartTcp(Port);
        }

        /// <summary>
        /// An unsigned 2-byte parameter with MinValue and MaxValue modifiers taken from the ushort
        /// limits, plus any further modifiers passed in.
        /// </summary>
        private static void Limits(MxImage image, string name, ushort register, ushort min, ushort max, params byte[][] more) =>
            image.Parameter(ValueTypes.Unsigned, 2, name, register, new[] {MxImage.Mod(ModificatorsValues.MinValue, BitConverter.GetBytes(min)),
                MxImage.Mod(ModificatorsValues.MaxValue, BitConverter.GetBytes(max))}.Concat(more).ToArray());

        public int Port { get; }

        public string Folder { get; }

        public ModbusDeviceStandIn Device { get; }

        public void Dispose() => Device.Dispose();
    }
}
