using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Calibration.Configuration;
using CalibrationUtilityTool.Interaction;
using Jalmenex.Common.Tools.Serialization;
using ModbusDevice;

// The connection pool and the tool's settings are static: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CalibrationTool.Tests
{
    /// <summary>
    /// What the calibration tool finds on a machine: a Modbus device (the stand-in, TCP on
    /// 127.0.0.1) named TRM210, the hand-over file the configurer writes for it, and the case,
    /// map and plug-in folders.
    /// </summary>
    public sealed class Bench : IDisposable
    {
        public const string DeviceName = "TRM210";

        public Bench(params string[] registers)
        {
            Folder = Path.Combine(Path.GetTempPath(), "issue21", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            var registerFile = Path.Combine(Folder, "device.txt");
            File.WriteAllLines(registerFile, TextRegisters(0xF000, DeviceName).Concat(TextRegisters(0xF010, "V2.13"))
                .Concat(TextRegisters(0xF074, "1234567")).Concat(registers));
            Device = new ModbusDeviceStandIn(registerFile);
            for (var port = 15800; TcpPort == 0; port++)
            {
                try
                {
                    TcpPort = Device.StartTcp(port);
                }
                catch (System.Net.Sockets.SocketException) when (port < 15899)
                {
                }
            }

            HandOverFile = Path.Combine(Folder, "AppParameters");
            File.WriteAllText(HandOverFile, Serialization.SerializeJson(new AdjustmentParametersInfo
            {
                ProtocolName = "Modbus TCP",
                Communication = new TcpCommunicationSettings {IpAddress = "127.0.0.1", IpPort = TcpPort.ToString()},
                Culture = "en"
            }, AdjustmentParametersInfo.KnownType));
        }

        public ModbusDeviceStandIn Device { get; }

        public int TcpPort { get; }

        public string Folder { get; }

        public string HandOverFile { get; }

        public string CaseFolder => Path.Combine(Folder, "Cases");

        public string MapFolder => Path.Combine(Folder, "Maps");

        public string PluginFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CaseTools");

        public void WriteCase(string file, string dev, string name, ConfigurationCase data = null)
        {
            new ConfigurationCaseProviderJSON().WriteConfiguration(Path.Combine(CaseFolder, file),
                new ConfigurationCaseMetadata {Dev = dev, ProtocolType = "Modbus", Name = name}, data ?? ConfigurationCase.CreateCase());
        }

        /// <summary>16 registers from the address holding the text, two characters a register, the first in the low byte.</summary>
        private static IEnumerable<string> TextRegisters(int address, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text.PadRight(32, '\0'));
            return Enumerable.Range(0, 16).Select(i => $"holding {address + i} {bytes[2 * i] | (bytes[2 * i + 1] << 8)}");
        }

        public void Dispose()
        {
            Device.Dispose();
        }
    }
}
