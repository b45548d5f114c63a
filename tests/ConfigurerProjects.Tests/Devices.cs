using System;
using System.IO;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Helpers;
using ModbusDevice;
using Mx.Tests;
using Xunit;

namespace ConfigurerProjects.Tests
{
    /// <summary>
    /// The devices behind the configurer: an Mx device stand-in on Modbus TCP at 127.0.0.1 (unit 1,
    /// root "Device" with Network/Address and Measure/Setpoint), and its configuration package in the
    /// auto-detection folder (033's Default, pointed here), from which a device is added offline.
    /// </summary>
    public sealed class Devices : IDisposable
    {
        public const string Collection = "Configurer devices";
        public const int TcpPort = 16201;

        public Devices()
        {
            Folder = Path.Combine("/tmp/issue17", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            var image = new MxImage();
            image.Folder(0x0100, "Device", () =>
            {
                image.Folder(0x0201, "Network", () =>
                    image.Parameter(ValueTypes.Unsigned, 2, "Address", 0x10, MxImage.Mod(ModificatorsValues.DefaultValue, 1, 0)));
                image.Folder(0x0301, "Measure", () =>
                    image.Parameter(ValueTypes.Float, 4, "Setpoint", 0x20, MxImage.Mod(ModificatorsValues.DefaultValue, BitConverter.GetBytes(12.5f))));
            });
            var program = image.Program(0x0301);
            File.WriteAllBytes(Path.Combine(Folder, "program.bin"), CryptoHelper.Encrypt(program, ""));
            var package = Path.Combine(Folder, "AutoDetection", "ModulesAI", "MX-210", "1.04");
            Directory.CreateDirectory(package);
            File.WriteAllBytes(Path.Combine(package, "program.bin"), program);
            File.WriteAllLines(Path.Combine(package, PackageName + ".owencfg"), new[]
            {
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>",
                $"<Package UniqueId=\"{Guid.NewGuid()}\" Name=\"{PackageName}\" Version=\"1.04\" Path=\"program.bin\" Hash=\"hash\" />"
            });
            typeof(Jalmenex.Configuration.Default).GetField(nameof(Jalmenex.Configuration.Default.AutoDetectionDevicesConfigurationPath))
                .SetValue(null, Path.Combine(Folder, "AutoDetection"));
            File.WriteAllLines(Path.Combine(Folder, "device.mx"), new[] {"name MX-210", "version 1.04", "factory 1234567", "protocol 4", "program program.bin"});
            File.WriteAllLines(Path.Combine(Folder, "registers.txt"), new[] {"holding 16 7", "holding 32 0", "holding 33 16804"});
            StartMx();
        }

        public const string PackageName = "MX-210 v1.04";

        public string Folder { get; }

        public ModbusDeviceStandIn Mx { get; private set; }

        public void StartMx()
        {
            Mx = new ModbusDeviceStandIn(Path.Combine(Folder, "registers.txt"));
            Mx.LoadMx(Path.Combine(Folder, "device.mx"));
            Mx.StartTcp(TcpPort);
        }

        public void Dispose()
        {
            Mx?.Dispose();
        }
    }

    [CollectionDefinition(Devices.Collection)]
    public class DevicesCollection : ICollectionFixture<Devices>
    {
    }
}
