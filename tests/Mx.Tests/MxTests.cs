/*
 * Runs the Mx protocol code against the device that the MxLines fixture serves, over Modbus TCP on
 * the loopback address and over a serial line. The tests read the configuration into a parameter
 * tree, read and write register values, and check online status. They also find calibration
 * containers and sensor types, meet password, image and version errors, and convert raw registers
 * to values and back. Most go through ReadDevice, which reads unit 1 and returns the device with
 * its MxTcpDeviceCommunication. A test that changes the shared device puts it back in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Adjustment.CommonMxCommunication;
using Adjustment.CommunicationManager;
using CalibrationUtilityTool.CommonObject;
using CalibrationUtilityTool.CommonObject.Services;
using CalibrationUtilityTool.CommonObject.Type;
using CommonMxCommunication;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Converters;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Exceptions;
using CommonMxCommunication.Helpers;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.ProjectClasses;
using Device = Configurer.CommonObjects.ProjectClasses.Device;
using Configurer.CommonObjects.ValueTypes;
using Jalmenex.CommonConfiguration.Communications;
using Modbus.Device;
using MxCommunicationRS.Communications;
using MxCommunicationTcp;
using MxCommunicationTcp.InfrastructureLayer.Details;
using Xunit;
using Enum = Configurer.CommonObjects.ValueTypes.Enum;

namespace Mx.Tests
{
    public class MxTests : IClassFixture<MxLines>
    {
        private readonly MxLines _lines;

        public MxTests(MxLines lines)
        {
            _lines = lines;
        }

        /// <summary>The device as the TCP plug-in finds it at 127.0.0.1 (its read path), with its communication.</summary>
        private static Task<Device> ReadDevice(string password = "") =>
            new ReadConfigurationService().ReadConfigurationAsync(IPAddress.Loopback, MxLines.TcpPort, 1, password, CancellationToken.None);

        private static async Task<MxTcpDeviceCommunication> FoundCommunication() =>
            (MxTcpDeviceCommunication) (await ReadDevice()).DeviceCommunication;

        /// <summary>
        /// Throws unless exactly one parameter of the device has the name, so a duplicate or
        /// missing name fails the test here.
        /// </summary>
        private static Parameter Find(Device device, string name) => device.AllDeviceParameters.Single(p => p.Name == name);

        [Fact]
        public async Task ReadsDeviceIntoTreeWithFoldersTypesAndDefaults()
        {
            var device = await ReadDevice();
            var communication = (MxTcpDeviceCommunication) device.DeviceCommunication;

            Assert.Equal("MX-210", device.DeviceName);
            Assert.Same(device, communication.CurrentDevice);
            Assert.Equal(new[] {"MX-210", "1.04", "1234567", "4"},
                new[] {communication.Dev, communication.Ver, communication.Id, communication.ProtocolVersion});
            var root = device.RootParameterCatalogue;
            Assert.Equal("Device", root.Name);
            Assert.Equal(new[] {"Network", "Measure"}, root.SubCatalogues.Select(c => c.Name));
            Assert.Equal(new[] {"Address", "Name"}, root.SubCatalogues[0].Parameters.Select(p => p.Name));
            Assert.Equal(new[] {"Float", "FixPoint", "Signed", "Enum", "Float"},
                root.SubCatalogues[1].Parameters.Select(p => p.ParameterType.ToString()));
            // These are the defaults stored in the image; the register contents, such as Address
            // 7, appear only after UpdateParameters in the next test.
            Assert.Equal(1UL, Find(device, "Address").Value);
            Assert.Equal("MX", Find(device, "Name").Value);
            Assert.Equal(12.5m, Find(device, "Setpoint").Value);
            Assert.Equal(new FixPoint(150, 1), Find(device, "Gain").Value);
            Assert.Equal(-5L, Find(device, "Offset").Value);
            var sensor = (EnumValue) Find(device, "Sensor").Value;
            Assert.Equal(new[] {"Pt100", "Pt1000", "Ni100"}, sensor.ElementPossibleValues.Select(e => e.Title));
            Assert.Equal("Pt1000", sensor.SelectedValue.Title);
            // Setpoint takes two registers starting at 0x20; the write test finds the float's
            // upper half in 0x21.
            Assert.Equal((ushort?) 0x20, ((ParameterCommunication) Find(device, "Setpoint").CommunicationParameters).ModbusRegistry);
        }

        [Fact]
        public async Task ReadsValuesAndWritesThemToTheDeviceRegisters()
        {
            var device = await ReadDevice();
            var communication = (MxTcpDeviceCommunication) device.DeviceCommunication;
            var names = new[] {"Address", "Name", "Setpoint", "Gain", "Offset", "Sensor", "Temperature"};

            var read = await communication.UpdateParameters(names.Select(n => Find(device, n)));

            Assert.Equal(ReadWriteStatus.Success, read.Status);
            Assert.Equal(7UL, Find(device, "Address").Value);
            Assert.Equal("PLC", Find(device, "Name").Value);
            Assert.Equal(20.5m, Find(device, "Setpoint").Value);
            Assert.Equal(new FixPoint(175, 1), Find(device, "Gain").Value);
            Assert.Equal(-10L, Find(device, "Offset").Value);
            Assert.Equal("Ni100", ((EnumValue) Find(device, "Sensor").Value).SelectedValue.Title);
            // Temperature's register gives back an error code, and the value becomes its text, the
            // same text ErrorCodeStringCollection holds for 247.
            Assert.Equal("Wrong address", Find(device, "Temperature").Value);

            var sensor = (EnumValue) Find(device, "Sensor").Value;
            // An entry is chosen by building a new EnumValue over the same possible values.
            Find(device, "Sensor").Value = new EnumValue(sensor.ElementPossibleValues, sensor.ElementPossibleValues[0]);
            Find(device, "Setpoint").Value = -3.25m;
            var written = await communication.WriteParameters(new[] {"Sensor", "Setpoint"}.Select(n => Find(device, n)));

            Assert.Equal(ReadWriteStatus.Success, written.Status);
            Assert.Equal(1, _lines.Device.Value("holding", 0x24));
            var floatBytes = BitConverter.GetBytes(-3.25f);
            // With the float's bytes low first, bytes 2 and 3 are its upper half, which the device
            // holds in the second register, 0x21.
            Assert.Equal(BitConverter.ToUInt16(floatBytes, 2), _lines.Device.Value("holding", 0x21));

            // Read back through the value path, the written -3.25 comes out unchanged.
            var values = await communication.ReadParametersValues(new[] {Find(device, "Setpoint")});
            Assert.Equal(-3.25m, values.Single().Value);
        }

        [Fact]
        public async Task WriteToAMissingRegisterFailsOnlyThatParameter()
        {
            var communication = await FoundCommunication();
            // A two-register unsigned parameter with value 5; the test expects 0x40 to be a
            // register the device refuses and 0x30 one it accepts.
            Parameter Unsigned(string name, ushort register) => new Parameter(name, ElementType.Unsigned,
                new ParameterCommunication(0, Guid.Empty, register, 2, ValueTypes.Unsigned, new UnsignedModbusConverter(2)), 5UL);
            var missing = Unsigned("Missing", 0x40);

            var result = await communication.WriteParameters(new[] {missing, Unsigned("Present", 0x30)});

            // One parameter's failure does not stop the other: the result splits them into failed
            // and updated and carries a message.
            Assert.Equal(ReadWriteStatus.PartialSuccess, result.Status);
            Assert.Equal(new[] {missing}, result.FailedParameters);
            Assert.Equal(new[] {"Present"}, result.UpdatedParameters.Select(p => p.Name));
            Assert.NotEmpty(result.Message);
        }

        [Fact]
        public async Task OnlineCheckKnowsTheSameDeviceAndAnswersMismatchForAnotherImage()
        {
            var communication = await FoundCommunication();
            try
            {
                Assert.Equal(DeviceOnlineStatus.Online, await communication.CheckIsOnline());

                // 0xF084 holds the Id string, 1234567 in the first test. Changing it and loading
                // the Flat image, encrypted with the empty password, makes the same communication
                // answer OnlineTreeMismatch.
                _lines.Device.SetMxString(0xF084, "7654321");
                _lines.Device.SetMxProgram(CryptoHelper.Encrypt(MxImage.Flat("Other").Program(0x0301), ""));
                Assert.Equal(DeviceOnlineStatus.OnlineTreeMismatch, await communication.CheckIsOnline());

                // The test expects no device to answer on port 15011.
                Assert.Equal(DeviceOnlineStatus.Offline, await new MxTcpDeviceCommunication("127.0.0.1", "15011").CheckIsOnline());
            }
            finally
            {
                _lines.Device.SetMxString(0xF084, "1234567");
                // Puts back the Id and the fixture's program file, so later tests read the device
                // as before.
                _lines.Device.SetMxProgram(File.ReadAllBytes(Path.Combine(_lines.Folder, "program.bin")));
            }
        }

        [Fact]
        public async Task FindsCalibrationContainersAndSensorTypesFromTheImage()
        {
            // Container ids to look for and, for sensor type 5, register 0x24 with the raw values
            // to offer; the test expects only 0x0301 to be found.
            var map = new DeviceMapSerializer(new[] {0x0301, 0x0999}, null,
                new Dictionary<int, SensRangeInf> {{5, new SensRangeInf(0x24, new[] {0, 2})}});
            // The device map goes to the Mx core's reader beside the TCP plug-in's communication.
            var communication = new MxTcpDeviceCommunication("127.0.0.1", MxLines.TcpPort.ToString(), "", null);
            try
            {
                // The reader gets the map through DeviceCommunicationExtension, and its results
                // are then read as services of the communication passed in.
                await new DeviceModbusConnection(await communication.GetModbusMaster(), 1, new DeviceCommunicationExtension(map))
                    .ReadConfigurationAsync(communication, "", CancellationToken.None);
            }
            finally
            {
                // Hands the Modbus master's link back even when the read throws.
                communication.ReleaseModbusMaster();
            }

            var containers = communication.GetService<ICalibrationContainerService>().Containers;
            Assert.Equal(new[] {0x0301}, containers.Keys);
            Assert.Equal("Measure", containers[0x0301].Caption);
            var sensorTypes = communication.GetService<ITypeSensorService>().ContainerItems[5];
            // The map's values 0 and 2 pick Pt100 and Ni100 out of the Sensor enumeration; Pt1000,
            // in between, is left out.
            Assert.Equal(new[] {"Pt100:0", "Ni100:2"}, sensorTypes.Select(e => e.Title + ":" + e.Value));
        }

        [Fact]
        public async Task WrongPasswordAndCorruptImageComeBackAsErrors()
        {
            // The image is encrypted with the empty password, so reading with another one gives a
            // device with a single AuthenticationRequired status and no parameters instead of an
            // exception.
            var locked = await ReadDevice("secret");
            Assert.Equal(ErrorLevel.AuthenticationRequired, Assert.Single(locked.Statuses).ErrorLevel);
            Assert.Empty(locked.AllDeviceParameters);

            var program = MxLines.Image().Program(0x0301);
            // Changing the last byte after Program has stored the CRC leaves the data out of step
            // with it; the serializer is expected to throw TreeConstructingException.
            program[program.Length - 1] ^= 0x55;
            var serializer = new DeviceSerializer(CryptoHelper.Encrypt(program, ""), "MX", "4", new List<AdditionalStatus>());
            Assert.Throws<TreeConstructingException>(() => serializer.ReadConfiguration(""));

            // Protocol version 5, where the other reads pass 4, ends in VersionException.
            var unknownVersion = new DeviceSerializer(CryptoHelper.Encrypt(MxLines.Image().Program(), ""), "MX", "5", new List<AdditionalStatus>());
            Assert.Throws<VersionException>(() => unknownVersion.ReadConfiguration(""));
        }

        [Fact]
        public async Task ReadsDeviceOverRtu()
        {
            var connection = CommunicationPool.GetSerialPortConnection(_lines.MasterPort, 9600, Parity.None, 8, StopBits.One);
            try
            {
                var master = ModbusSerialMaster.CreateRtu(connection.Transport);
                // The RTU master gets the timeout DeviceModbusConnection defines, set on its
                // serial transport for both directions.
                master.Transport.ReadTimeout = master.Transport.WriteTimeout = DeviceModbusConnection.ModbusReadTimeout;
                var device = await new DeviceModbusConnection(master, 1)
                    .ReadConfigurationAsync(new MxRsDeviceCommunication("1", 9600, Parity.None, 8, StopBits.One, _lines.MasterPort), "", CancellationToken.None);

                Assert.Equal(new[] {"Network", "Measure"}, device.RootParameterCatalogue.SubCatalogues.Select(c => c.Name));
                Assert.Equal(12.5m, Find(device, "Setpoint").Value);
            }
            finally
            {
                // Returns the serial port to the static pool even when the read fails, since other
                // tests take the same port.
                CommunicationPool.ReleaseConnection(connection);
            }
        }

        [Fact]
        public void ReadsStoredCalibrationText()
        {
            var text = string.Join(Environment.NewLine, "K=1.25", "", "B=-0.5");
            byte[] zipped;
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    gzip.Write(bytes, 0, bytes.Length);
                }
                zipped = output.ToArray();
            }

            // The calibration is gzip-compressed text encrypted with the password, and the same
            // password reads it back as lines, the empty one included.
            var lines = new CalibDeviceSerializer(CryptoHelper.Encrypt(zipped, "calib"), "4").ReadCalibration("calib");

            Assert.Equal(new[] {"K=1.25", "", "B=-0.5"}, lines);
        }

        [Fact]
        public void ConvertersTurnRegistersIntoValuesAndBackAndErrorCodesIntoText()
        {
            void RoundTrip(CommonMxCommunication.Interfaces.IModbusValueConverter converter, byte[] raw, object value)
            {
                Assert.Equal(value, converter.Convert(raw));
                Assert.Equal(raw, converter.ConvertBack(value));
            }

            // Raw bytes come low byte first: 34 12 is 0x1234 and FE FF is -2.
            RoundTrip(new UnsignedModbusConverter(2), new byte[] {0x34, 0x12}, 0x1234UL);
            RoundTrip(new SignedModbusConverter(2), new byte[] {0xFE, 0xFF}, -2L);
            RoundTrip(new FloatModbusConveter(4), BitConverter.GetBytes(1.5f), 1.5m);
            RoundTrip(new TimeConverter(4), new byte[] {90, 0, 0, 0}, TimeSpan.FromSeconds(90));
            // Seconds counted from 2000-01-01: 86400 + 3600 is one day and one hour later;
            // DateConveter below drops the hour.
            RoundTrip(new DateTimeConveter(4), BitConverter.GetBytes(86400 + 3600), new DateTime(2000, 1, 2, 1, 0, 0));
            // The address bytes come in reverse order, and the string converter pads with zeros to
            // its four bytes.
            RoundTrip(new IpAddressConverter(), new byte[] {4, 3, 2, 1}, IPAddress.Parse("1.2.3.4"));
            RoundTrip(new StringConverter(4), new byte[] {(byte) 'a', (byte) 'b', 0, 0}, "ab");
            Assert.Equal(new DateTime(2000, 1, 2), new DateConveter(4).Convert(BitConverter.GetBytes(86400 + 3600)));
            Assert.Equal("01-A2", new StreamConveter().Convert(new byte[] {1, 0xA2}));

            var fixPointNode = Node(ValueTypes.FixPointFloat, 2, new NodeModificator(1, ModificatorsValues.FixPointPosition, new byte[] {2}));
            // With FixPointPosition 2 the raw 0x3039 becomes FixPoint(12345, 2).
            RoundTrip(new FixPointConverter(2, fixPointNode), new byte[] {0x39, 0x30}, new FixPoint(12345, 2));

            Assert.Equal("Wrong address", ErrorCodeStringCollection.Strings[247]);
            Assert.Equal("Command not allowed in loader mode", ErrorCodeStringCollection.Strings[240]);
            Assert.False(ErrorCodeStringCollection.Strings.ContainsKey(241));
            var withErrors = new DecimalWithErrorCodeConveter<FloatModbusConveter>(4, ErrorCodeStringCollection.Strings);
            Assert.Equal("Chip verification error", withErrors.Convert(new byte[] {0, 0, 0, 0xFC}));
            // The last of the four bytes carries the error code, as 0xF1 giving 241 shows. A code
            // with no text falls back to the unknown command text with its number, and 2.5f, whose
            // last byte is 0x40, is read as the number.
            Assert.Equal("Unknown command type (241)", withErrors.Convert(new byte[] {0, 0, 0, 0xF1}));
            Assert.Equal(2.5m, withErrors.Convert(BitConverter.GetBytes(2.5f)));
        }

        [Fact]
        public void EnumerationEntriesStandForTheRawNumbersWhateverTheMinimum()
        {
            // The same possible values with another one selected.
            EnumValue Chosen(EnumValue value, int index) => new EnumValue(value.ElementPossibleValues, value.ElementPossibleValues[index]);

            // No minimum (0), 2 bits: raw 2 is read and written back as 2, the first entry (raw 0) writes 0.
            var noMinimum = new EnumConverter(Node(ValueTypes.Enum, 2), new List<string>());
            var read = (EnumValue) noMinimum.Convert(new byte[] {2});
            Assert.Equal(new[] {0, 1, 2, 3}, read.ElementPossibleValues.Select(e => e.Value));
            Assert.Equal(new byte[] {2}, noMinimum.ConvertBack(read));
            Assert.Equal(new byte[] {0}, noMinimum.ConvertBack(Chosen(read, 0)));

            // Minimum 2, 3 bits (2..7): raw 4 is read, raw 5 read again over it, each written back as it was;
            // the first entry writes 2, and a raw number below the minimum has no entry.
            var fromTwo = new EnumConverter(Node(ValueTypes.Enum, 3, new NodeModificator(1, ModificatorsValues.MinValue, new byte[] {2})), new List<string>());
            read = (EnumValue) fromTwo.Convert(new byte[] {4});
            Assert.Equal(4, read.SelectedValue.Value);
            Assert.Equal(new byte[] {4}, fromTwo.ConvertBack(read));
            // Update reads new raw bytes over an existing value, and ConvertBack then gives the
            // new raw 5.
            Assert.Equal(new byte[] {5}, fromTwo.ConvertBack(fromTwo.Update(new byte[] {5, 0}, read)));
            Assert.Equal(new byte[] {2}, fromTwo.ConvertBack(Chosen(read, 0)));
            Assert.Throws<ConvertingToConfigFormatException>(() => fromTwo.Update(new byte[] {1, 0}, read));
        }

        private static Node Node(ValueTypes type, int size, params NodeModificator[] modificators)
        {
            // The first property byte packs the type with the size above it, as MxImage.Parameter
            // does, here without masking the size.
            var property = ArraysHelpers.ByteArrayToStructure<NodeProperty>(new[] {(byte) ((int) type | size << 4), (byte) 0, (byte) 0, (byte) 0});
            return new Node(property, new byte[] {0}, new byte[] {0xFF}, new byte[] {0}, null, modificators, 0, 0);
        }

        [Fact]
        public async Task ConfigurationFileParameterBecomesRuntimeParameterWithItsCommunication()
        {
            // The factory is loaded by name and created with nonPublic set, so neither its type
            // nor its constructor needs to be public.
            var factoryType = typeof(DeviceModbusConnection).Assembly.GetType("CommonMxCommunication.Factories.CustomParameterFactory");
            var convertor = (IParameterConvertor) Activator.CreateInstance(factoryType, true);
            var configParameter = new Jalmenex.CommonConfiguration.TreeNodes.Parameter(1, 0, Guid.NewGuid(), "Float")
            {
                Name = "Limit",
                DesiredView = "Extended",
                DefaultValue = 1.5,
                Communication = new ModbusCommunication {Registry = 0x30, Length = 2}
            };

            // Value type Float becomes a Float parameter. Its DefaultValue 1.5 turns into a
            // decimal, and its register and length go to a converter that also reads error codes.
            var parameter = convertor.Convert(configParameter);

            Assert.Equal(ElementType.Float, parameter.ParameterType);
            Assert.Equal(1.5m, parameter.Value);
            var communication = (ParameterCommunication) parameter.CommunicationParameters;
            Assert.Equal((ushort?) 0x30, communication.ModbusRegistry);
            Assert.Equal(2, communication.WordsLength);
            Assert.IsType<DecimalWithErrorCodeConveter<FloatModbusConveter>>(communication.Converter);

            var written = await (await FoundCommunication()).WriteParameters(new[] {parameter});
            Assert.Equal(ReadWriteStatus.Success, written.Status);
            // Registry 0x30 with two registers: the float's upper half ends up in 0x31.
            Assert.Equal(BitConverter.ToUInt16(BitConverter.GetBytes(1.5f), 2), _lines.Device.Value("holding", 0x31));

            configParameter.ValueType = "Boolean";
            // Boolean is not accepted as a value type here.
            Assert.Throws<ArgumentOutOfRangeException>(() => convertor.Convert(configParameter));
        }
    }
}
