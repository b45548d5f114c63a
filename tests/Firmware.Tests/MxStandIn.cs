using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Helpers;
using Configurer.CommonObjects.ProjectClasses;
using ModbusDevice;
using Mx.Tests;
using MxCommunicationTcp.InfrastructureLayer.Details;

namespace Firmware.Tests
{
    /// <summary>
    /// An Mx device stand-in of its own per test on Modbus TCP at 127.0.0.1 (MX-210, firmware 1.04 unless asked,
    /// root "Device" with "Measure" (Setpoint)), and the device read from it by the TCP plug-in as a
    /// search finds it.
    /// </summary>
    internal sealed class MxStandIn : IDisposable
    {
        private static int _nextPort = 16300;

        public MxStandIn(string version = "1.04")
        {
            Port = _nextPort++;
            var folder = Path.Combine(Configurer.Root, "Devices", Port.ToString());
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "program.bin"), Program(0x20));
            File.WriteAllLines(Path.Combine(folder, "registers.txt"), new[] {"holding 32 0", "holding 33 16804"});
            File.WriteAllLines(Path.Combine(folder, "device.mx"), new[] {"name MX-210", "version " + version, "factory " + (1234500 + Port), "protocol 4", "program program.bin"});
            Device = new ModbusDeviceStandIn(Path.Combine(folder, "registers.txt"));
            Device.LoadMx(Path.Combine(folder, "device.mx"));
            Device.StartTcp(Port);
        }

        public int Port { get; }

        public ModbusDeviceStandIn Device { get; }

        public Task<Device> Read() =>
            new ReadConfigurationService().ReadConfigurationAsync(IPAddress.Loopback, Port, 1, "", CancellationToken.None);

        /// <summary>The device's program: root "Device", "Measure" with Setpoint at the register given.</summary>
        public static byte[] Program(ushort setpoint)
        {
            var image = new MxImage();
            image.Folder(0x0100, "Device", () => image.Folder(0x0301, "Measure", () => image.Parameter(ValueTypes.Float, 4, "Setpoint", setpoint)));
            return CryptoHelper.Encrypt(image.Program(0x0301), "");
        }

        /// <summary>A firmware file: the version text first, as the stand-in reads it.</summary>
        public static string FirmwareFile(string version)
        {
            var path = Path.Combine(Configurer.Root, "Files", version, "mx210.fw");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var image = new byte[700];
            System.Text.Encoding.ASCII.GetBytes(version).CopyTo(image, 0);
            for (var i = 32; i < image.Length; i++)
                image[i] = (byte) (i * 7);
            File.WriteAllBytes(path, image);
            return path;
        }

        public void Dispose() => Device.Dispose();
    }
}
