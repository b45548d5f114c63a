using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Helpers;
using Configurer.CommonObjects.CommunicationClasses;
using ModbusDevice;
using Mx.Tests;
using Xunit;

namespace MxPlugins.Tests
{
    /// <summary>
    /// Mx device stand-ins built from one program image: unit 1 on Modbus TCP at 127.0.0.1 and
    /// unit 2 on one end of a socat pty pair (the plug-ins talk to the other end). More pty pairs
    /// are made on request. The process needs LD_PRELOAD of stubs/SerialLine (tests/run.sh).
    /// </summary>
    public sealed class MxDevices : IDisposable
    {
        /// <summary>One set of devices for every test: the connection pool keeps links to them.</summary>
        public const string Collection = "Mx devices";
        public const int TcpPort = 15510;
        public const byte RtuAddress = 2;
        private readonly List<Process> _pairs = new List<Process>();
        private readonly List<IDisposable> _devices = new List<IDisposable>();

        public MxDevices()
        {
            Folder = Path.Combine("/tmp/MxPlugins.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Program = Image("Device").Program(0x0301);
            File.WriteAllBytes(Path.Combine(Folder, "program.bin"), CryptoHelper.Encrypt(Program, ""));
            File.WriteAllLines(Path.Combine(Folder, "device.mx"), new[]
                {"name MX-210", "version 1.04", "factory 1234567", "protocol 4", "program program.bin"});
            // Address 7, Setpoint 20.5
            File.WriteAllLines(Path.Combine(Folder, "registers.txt"), new[] {"holding 16 7", "holding 32 0", "holding 33 16804"});

            Tcp = Start(1);
            Tcp.StartTcp(TcpPort);
            RtuPort = Pair("rtu", out var devicePort);
            Rtu = Start(RtuAddress);
            Rtu.StartSerial(devicePort, 115200);
        }

        public string Folder { get; }

        /// <summary>The plain program image, as a program file or a configuration package holds it.</summary>
        public byte[] Program { get; }

        public ModbusDeviceStandIn Tcp { get; }

        public ModbusDeviceStandIn Rtu { get; }

        public string RtuPort { get; }

        /// <summary>Root "Device" with "Network" (Address) and "Measure" (Setpoint).</summary>
        internal static MxImage Image(string root)
        {
            var image = new MxImage();
            image.Folder(0x0100, root, () =>
            {
                image.Folder(0x0201, "Network", () =>
                    image.Parameter(ValueTypes.Unsigned, 2, "Address", 0x10, MxImage.Mod(ModificatorsValues.DefaultValue, 1, 0)));
                image.Folder(0x0301, "Measure", () =>
                    image.Parameter(ValueTypes.Float, 4, "Setpoint", 0x20, MxImage.Mod(ModificatorsValues.DefaultValue, BitConverter.GetBytes(12.5f))));
            });
            return image;
        }

        public ModbusDeviceStandIn Start(byte unit)
        {
            var device = new ModbusDeviceStandIn(Path.Combine(Folder, "registers.txt"), unit);
            device.LoadMx(Path.Combine(Folder, "device.mx"));
            _devices.Add(device);
            return device;
        }

        /// <summary>A socat pty pair: the plug-in's end is returned, the other is devicePort.</summary>
        public string Pair(string name, out string devicePort)
        {
            var port = Path.Combine(Folder, name);
            devicePort = port + "-device";
            _pairs.Add(Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={port} pty,raw,echo=0,link={devicePort}") {UseShellExecute = false}));
            for (var i = 0; i < 50 && !(File.Exists(port) && File.Exists(devicePort)); i++)
                Thread.Sleep(100);
            return port;
        }

        /// <summary>The channel the configurer lists for a serial port (its constructor is private).</summary>
        public static SerialPortChannel Channel(string port)
        {
            return (SerialPortChannel) Activator.CreateInstance(typeof(SerialPortChannel), BindingFlags.NonPublic | BindingFlags.Instance,
                null, new object[] {port, port, port, (byte) 255}, null);
        }

        public void Dispose()
        {
            _devices.ForEach(d => d.Dispose());
            _pairs.ForEach(p => p.Kill());
        }
    }

    [CollectionDefinition(MxDevices.Collection)]
    public class MxDevicesCollection : ICollectionFixture<MxDevices>
    {
    }
}
