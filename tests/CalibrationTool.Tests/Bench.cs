using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using Calibration.Configuration;
using Calibration.DeviceMap;
using Calibration.DeviceMap.DataTypes;
using Calibration.DeviceMap.Models;
using Calibration.DeviceMap.Models.Communication;
using MapDevice = Calibration.DeviceMap.Models.Device;
using MapGroup = Calibration.DeviceMap.Models.ParameterGroup;
using MapParameter = Calibration.DeviceMap.Models.Parameter;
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

        // Each bench its own port: the pool keeps the links of earlier benches.
        private static int _nextPort = 15800;

        public Bench(params string[] registers)
        {
            Folder = Path.Combine(Path.GetTempPath(), "CalibrationTool.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            var registerFile = Path.Combine(Folder, "device.txt");
            File.WriteAllLines(registerFile, TextRegisters(0xF000, DeviceName).Concat(TextRegisters(0xF010, "V2.13"))
                .Concat(TextRegisters(0xF074, "1234567")).Concat(registers));
            Device = new ModbusDeviceStandIn(registerFile);
            for (var port = _nextPort++; TcpPort == 0; port = _nextPort++)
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

        /// <summary>
        /// The case-editor plug-in, catalogued by its module type: under Mono the plug-in's WPF
        /// views do not load, so its assembly cannot be scanned whole as a folder catalog does.
        /// </summary>
        public ComposablePartCatalog CaseTools => new TypeCatalog(typeof(CalibrationCaseToolMx210.CalibrationCaseToolModule));

        public void WriteCase(string file, string dev, string name, ConfigurationCase data = null, string protocol = "Modbus")
        {
            data = data ?? ConfigurationCase.CreateCase();
            data.Dev = dev;
            data.ProtocolType = protocol;
            new ConfigurationCaseProviderJSON().WriteConfiguration(Path.Combine(CaseFolder, file),
                new ConfigurationCaseMetadata {Dev = dev, ProtocolType = protocol, Name = name}, data);
        }

        /// <summary>
        /// The device map of TRM210: an input device with the parameters U (two ranges) and I, an
        /// output device with I; two check points each; signal, coefficient and range registers.
        /// </summary>
        public void WriteMap()
        {
            MapGroup Group(string name, int channel, params Sensor[] sensors) => new MapGroup
            {
                Name = name, Ui = true, Sensors = sensors.ToList(),
                Parameters = new List<MapParameter> {new MapParameter {Type = TypeParameter.Incline, Number = channel}, new MapParameter {Type = TypeParameter.Offset, Number = channel}}
            };
            ModbusRegister Register(TypeRegister type, ushort address, string valueType, uint length) =>
                new ModbusRegister {RegisterType = type, BaseAddress = address, StepAddress = (int) length, ValueType = valueType, Length = length};

            new ConfigurationMapProviderJSON().SaveConfiguration(Path.Combine(MapFolder, "trm210.map"),
                new ConfigurationMapMetadata {Dev = DeviceName, ProtocolType = "Modbus", Ver = 1},
                new ConfigurationMap
                {
                    Devices = new List<MapDevice>
                    {
                        new MapDevice
                        {
                            Direction = "Input", Channels = 2, CheckPoints = 2, Number = 1, Strategies = new List<string> {"MeasurementMeans"},
                            ParameterGroups = new List<MapGroup>
                            {
                                Group("U", 0, new Sensor {Id = 1, Unit = "mV", MinValue = 0, MaxValue = 100}, new Sensor {Id = 2, Unit = "V", MinValue = 0, MaxValue = 10}),
                                Group("I", 1, new Sensor {Id = 3, Unit = "mA", MinValue = 4, MaxValue = 20})
                            }
                        },
                        new MapDevice
                        {
                            Direction = "Output", Channels = 1, CheckPoints = 2, Number = 2, Strategies = new List<string> {"MeasurementMeans"},
                            ParameterGroups = new List<MapGroup> {Group("I", 2, new Sensor {Id = 3, Unit = "mA", MinValue = 4, MaxValue = 20})}
                        }
                    },
                    Registers = new List<Register>
                    {
                        Register(TypeRegister.Signal, 100, "Float", 2),
                        Register(TypeRegister.Incline, 200, "Float", 2),
                        Register(TypeRegister.Offset, 300, "Float", 2),
                        Register(TypeRegister.EQL, 400, "Uinteger", 1)
                    }
                });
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
