/*
 * Round-trips the calibration model files through their providers. A calibration case with catalog
 * and parameter nodes is written as JSON with metadata and read back. A device map is saved and
 * reread, both from its path and from its lines. A legacy XML map can be read but not saved.
 * Device matching rules are saved and read, and fall back to the default file when the given path
 * is absent. Each test writes under its own fresh folder, so runs never see each other's files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Calibration.Configuration;
using Calibration.Configuration.Communications;
using Calibration.Configuration.Extensions;
using Calibration.Configuration.NodeParameters;
using Calibration.Configuration.Services;
using Calibration.Configuration.TreeNodes;
using Calibration.DeviceMap;
using Calibration.DeviceMap.DataTypes;
using Calibration.DeviceMap.Models;
using Calibration.DeviceMap.Models.Communication;
using Calibration.DeviceMatching;
using Calibration.DeviceMatching.Models;
using CalibrationUtilityTool.CommonObject.Type;
using Jalmenex.Common.Tools.Serialization;
using Xunit;
using MapDevice = Calibration.DeviceMap.Models.Device;
using MapParameter = Calibration.DeviceMap.Models.Parameter;
using CaseParameter = Calibration.Configuration.TreeNodes.Parameter;

namespace CalibrationModels.Tests
{
    public class ModelFileTests
    {
        /// <summary>
        /// Each call makes a new folder named by a GUID in "N" form (32 hex digits, no hyphens), so
        /// every test starts with its files absent.
        /// </summary>
        private static string NewFolder()
        {
            var folder = Path.Combine("/tmp/CalibrationModels.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void CalibrationCaseIsSavedAndReadBackWithItsNodes()
        {
            var calibrationCase = ConfigurationCase.CreateCase();
            calibrationCase.Dev = "TRM210";
            calibrationCase.ProtocolType = "Modbus RTU";
            calibrationCase.Order = 100;
            var input = new CalibrationDevice {Direction = TypeDirectionIO.Input, CalibrationType = "MeasurementMeans"};
            input.Parameters.Add(new CalibrationParameter
            {
                Configuration = new ConfigurationCalibrationParameter {Name = "Pt100", Title = "Pt100", Unit = "Ohm", Type = "R"},
                CheckPoints = new List<CheckPoint> {new CheckPoint(1, 100f), new CheckPoint(2, 300f)}
            });
            calibrationCase.Services.Add(new CalibrationService {Devices = new List<CalibrationDevice> {input}});
            // The first two constructor numbers chain each node to the one before it (1,0 then 2,1
            // then 3,2); the parent lookups below rely on this chain to climb from Incline to both
            // catalog nodes.
            calibrationCase.Nodes.AddRange(new Node[]
            {
                new CatalogDevice(1, 0) {CalibrationDevice = input},
                new CatalogParameter(2, 1) {CalibrationParameter = input.Parameters[0]},
                new CaseParameter(3, 2, "Float")
                {
                    Name = "Incline", DefaultValue = 1.5,
                    Communication = new Calibration.Configuration.Communications.ModbusCommunication {Register = 0x1000, Length = 2, ModbusReadCommand = Calibration.Configuration.Communications.ModbusReadCommand.ReadHoldingRegisters}
                }
            });
            var provider = new ConfigurationCaseProviderJSON();
            // NewFolder did not create the "cases" subfolder, so the write has to create it for
            // the reads below to find the file.
            var path = Path.Combine(NewFolder(), "cases", "trm210.case");

            provider.WriteConfiguration(path, new ConfigurationCaseMetadata {Dev = "TRM210", ProtocolType = "Modbus RTU", Name = "Inputs"}, calibrationCase);
            var read = provider.ReadConfiguration(path);

            // The written file's first line must equal the case id from the default configuration.
            Assert.Equal(Jalmenex.Configuration.Default.CalibConfig.CaseId, File.ReadLines(path).First());
            Assert.Equal("Inputs", provider.ReadMetaData(path).Name);
            // Both cases are serialized with the same known types and the JSON strings compared,
            // so any field lost or changed on the round trip shows up as a text difference.
            Assert.Equal(Serialization.SerializeJson(calibrationCase, ConfigurationCase.KnownType), Serialization.SerializeJson(read, ConfigurationCase.KnownType));
            var incline = read.Nodes.OfType<CaseParameter>().Single();
            Assert.Equal((ushort) 0x1000, ((Calibration.Configuration.Communications.ModbusCommunication) incline.Communication).Register);
            // GetParentNodeByType walks up through read.Nodes, so the parent links must survive
            // reading. The search starts above the node itself: the catalog device at index 0 gets
            // null rather than itself.
            Assert.Equal("Pt100", incline.GetParentNodeByType<CatalogParameter>(read.Nodes).CalibrationParameter.Configuration.Name);
            Assert.Equal(TypeDirectionIO.Input, incline.GetParentNodeByType<CatalogDevice>(read.Nodes).CalibrationDevice.Direction);
            Assert.Null(read.Nodes[0].GetParentNodeByType<CatalogDevice>(read.Nodes));
            // Check points keep their order: index 1 is the second one, (2, 300f).
            Assert.Equal(300f, read.Services.Single().Devices.Single().Parameters.Single().CheckPoints[1].Value);

            // The high word first is written too, and read back.
            var bigEndian = new Calibration.Configuration.Communications.ModbusCommunication {Register = 0x1000, Length = 2, IsLittleEndianWords = false};
            // Round-tripped on its own, outside any case, with its concrete type passed in for
            // deserialization.
            var json = Serialization.SerializeJson(bigEndian);
            Assert.False(((Calibration.Configuration.Communications.ModbusCommunication) Serialization.DeserializeJson(json, bigEndian.GetType())).IsLittleEndianWords);
        }

        /// <summary>
        /// The map for the device map test: one input device with 2 channels and 2 check points, a
        /// Pt100 group whose sensor spans 0..400 Ohm, and one Modbus register for Incline at
        /// 0x1000, step 2, length 2.
        /// </summary>
        private static ConfigurationMap Map() => new ConfigurationMap
        {
            Devices = new List<MapDevice>
            {
                new MapDevice
                {
                    Direction = "Input", Channels = 2, CheckPoints = 2, Number = 1, Strategies = new List<string> {"MeasurementMeans"},
                    ParameterGroups = new List<ParameterGroup>
                    {
                        new ParameterGroup
                        {
                            Name = "Pt100", Type = "R", Ui = true,
                            Sensors = new List<Sensor> {new Sensor {Id = 1, Unit = "Ohm", MinValue = 0, MaxValue = 400}},
                            Parameters = new List<MapParameter> {new MapParameter {Type = TypeParameter.Incline, Number = 1}}
                        }
                    }
                }
            },
            Registers = new List<Register>
            {
                new ModbusRegister {RegisterType = TypeRegister.Incline, ValueType = "Float", BaseAddress = 0x1000, StepAddress = 2, Length = 2}
            }
        };

        [Fact]
        public void DeviceMapIsSavedAndReadBackEqualWithItsMetadata()
        {
            var provider = new ConfigurationMapProviderJSON();
            var path = Path.Combine(NewFolder(), "maps", "trm210.map");
            var map = Map();

            // Ver 2 and the description are passed only in the metadata, and they come back
            // through ReadMetaData.
            provider.SaveConfiguration(path, new ConfigurationMapMetadata {ProtocolType = "Modbus RTU", Dev = "TRM210", Ver = 2, Description = "two inputs"}, map);

            var lines = File.ReadAllLines(path);
            // The map id line comes first, followed by two more lines. This is why
            // ReadConfiguration and ReadMetaData can also take the lines array instead of a path.
            Assert.Equal(3, lines.Length);
            Assert.Equal(Jalmenex.Configuration.Default.CalibConfig.MapId, lines[0]);
            var read = provider.ReadConfiguration(path);
            Assert.Equal(Serialization.SerializeJson(map, ConfigurationMap.KnownType), Serialization.SerializeJson(read, ConfigurationMap.KnownType));
            // The overload that takes the file's lines parses the same content without reopening
            // the file.
            Assert.Equal((ushort) 0x1000, ((ModbusRegister) provider.ReadConfiguration(lines).Registers.Single()).BaseAddress);
            var metadata = provider.ReadMetaData(path);
            Assert.Equal(new object[] {"Modbus RTU", "TRM210", 2, "two inputs"}, new object[] {metadata.ProtocolType, metadata.Dev, metadata.Ver, metadata.Description});
            Assert.Equal("TRM210", provider.ReadMetaData(lines).Dev);
        }

        /// <summary>
        /// The XML uses attributes for scalars, nested elements for lists, and xsi:type to pick the
        /// ModbusRegister subtype of Register.
        /// </summary>
        [Fact]
        public void LegacyXmlMapIsReadButNotWritten()
        {
            var path = Path.Combine(NewFolder(), "legacy.xml");
            File.WriteAllLines(path, new[]
            {
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>",
                "<DeviceMap Protocol=\"Modbus RTU\" Dev=\"TRM210\" Description=\"old map\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">",
                "  <Devices><Device Direction=\"Output\" Channels=\"1\" CheckPoints=\"3\" Number=\"2\">",
                "    <Strategies><Strategy>Generator</Strategy></Strategies>",
                "    <ParameterGroups><ParameterGroup Name=\"I\" Type=\"I\"><Sensors><Sensor Id=\"4\" Unit=\"mA\" MinValue=\"4\" MaxValue=\"20\" /></Sensors></ParameterGroup></ParameterGroups>",
                "  </Device></Devices>",
                "  <Registers><Register xsi:type=\"ModbusRegister\" RegisterType=\"Offset\" ValueType=\"Float\" BaseAddress=\"8192\" StepAddress=\"2\" Length=\"2\" /></Registers>",
                "</DeviceMap>"
            });
            var provider = new ConfigurationMapProviderXML();

            // The root's Protocol attribute comes back as ProtocolType, both on the map and in the
            // metadata.
            var map = provider.ReadConfiguration(path);
            Assert.Equal("TRM210", map.Dev);
            Assert.Equal("Modbus RTU", map.ProtocolType);
            var device = map.Devices.Single();
            Assert.Equal(new object[] {"Output", 3, "Generator"}, new object[] {device.Direction, device.CheckPoints, device.Strategies.Single()});
            Assert.Equal(20, device.ParameterGroups.Single().Sensors.Single().MaxValue);
            var register = (ModbusRegister) map.Registers.Single();
            // BaseAddress="8192" is read as the ushort 8192 (0x2000), and Length 2 as a uint.
            Assert.Equal(new object[] {TypeRegister.Offset, (ushort) 8192, 2u}, new object[] {register.RegisterType, register.BaseAddress, register.Length});
            var metadata = provider.ReadMetaData(path);
            Assert.Equal(new[] {"Modbus RTU", "TRM210", "old map"}, new[] {metadata.ProtocolType, metadata.Dev, metadata.Description});
            // The XML provider only reads: saving through it throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => provider.SaveConfiguration(path, metadata, map));
        }

        [Fact]
        public void SensorRangeIsLabelledWithItsUnitUnlessNamed()
        {
            // An unnamed sensor prints min..max followed by its unit, so 4, 20 and mA give
            // 4..20mA. When a name is set, it replaces the whole text.
            Assert.Equal("4..20mA", new Sensor {MinValue = 4, MaxValue = 20, Unit = "mA"}.ToString());
            Assert.Equal("Pt100", new Sensor {Name = "Pt100", MinValue = 0, MaxValue = 400, Unit = "Ohm"}.ToString());
        }

        /// <summary>
        /// One rule set: under Modbus RTU, a device identifying as TRM210 maps to the device plugin
        /// named CalibrationCaseToolMx210.
        /// </summary>
        private static DeviceMatchingContainer Rules() => new DeviceMatchingContainer
        {
            Protocols = new List<ProtocolMatchingParameter>
            {
                new ProtocolMatchingParameter
                {
                    Name = "Modbus RTU",
                    Devices = new List<DeviceMatchingParameter>
                    {
                        new DeviceMatchingParameter {Identity = "TRM210", PluginType = TypePlugin.Device, PluginName = "CalibrationCaseToolMx210"}
                    }
                }
            }
        };

        [Fact]
        public void DeviceMatchingRulesAreSavedAndReadAndAMissingFileFallsBackToTheDefault()
        {
            var path = Path.Combine(NewFolder(), "matching.xml");
            // Saved and read back through the static provider with an explicit path; only the
            // single rule is compared.
            DeviceMatchingProvider.SaveDeviceMachingConfiguration(path, Rules());
            var rule = DeviceMatchingProvider.ReadDeviceMachingConfiguration(path).Protocols.Single().Devices.Single();
            Assert.Equal(new object[] {"TRM210", TypePlugin.Device, "CalibrationCaseToolMx210"}, new object[] {rule.Identity, rule.PluginType, rule.PluginName});

            // A path that does not exist makes the read fall back to the configured default
            // matching file. If none is there, this test first copies its own file into place, so
            // the fallback has Modbus RTU to return.
            var defaultFile = Jalmenex.Configuration.Default.DefaultCalibrationDeviceMatchingFile;
            var hadDefault = File.Exists(defaultFile);
            if (!hadDefault)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(defaultFile));
                File.Copy(path, defaultFile);
            }
            try
            {
                var fallback = DeviceMatchingProvider.ReadDeviceMachingConfiguration(Path.Combine(NewFolder(), "absent.xml"));
                Assert.Equal("Modbus RTU", fallback.Protocols.Single().Name);
            }
            finally
            {
                // Only a default file this test created is deleted; one that existed before is
                // left untouched.
                if (!hadDefault)
                    File.Delete(defaultFile);
            }
        }

        [Fact]
        public void ContainerProtocolMatchingListIsReadFromItsSecondLine()
        {
            // A header line, then JSON on the second line. Its short keys itms, id, type and name
            // come back as Items, Identity, PluginType and PluginName, with type 1 giving
            // Container and 0 giving Device.
            var lines = new[] {"ContainerProtocolMatching", "{\"itms\":[{\"id\":\"0x0102\",\"type\":1,\"name\":\"ContainerCase\"},{\"id\":\"TRM210\",\"type\":0,\"name\":\"DeviceCase\"}]}"};

            var items = DeviceMatchingProvider.ReadContainerProtocolMatching(lines).Items;

            Assert.Equal(new[] {"0x0102", "TRM210"}, items.Select(i => i.Identity));
            Assert.Equal(new[] {TypePlugin.Container, TypePlugin.Device}, items.Select(i => i.PluginType).ToArray());
            Assert.Equal("ContainerCase", items[0].PluginName);
            // With only the header line there is no second line to parse, and the call throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => DeviceMatchingProvider.ReadContainerProtocolMatching(lines.Take(1)));
        }
    }
}
