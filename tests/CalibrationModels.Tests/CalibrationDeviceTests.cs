using System;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using Adjustment.CommonCommunication.Communications;
using Adjustment.CommonCommunication.Factories;
using Adjustment.CommonMxCommunication.Properties;
using Adjustment.ModbusConfigurations;
using CalibrationUtilityTool.CommonObject;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.ExtensionMethods;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Jalmenex.CommonConfiguration.Communications;
using Xunit;
using TreeParameter = Jalmenex.CommonConfiguration.TreeNodes.Parameter;

namespace CalibrationModels.Tests
{
    /// <summary>
    /// xUnit builds one Lines for the whole class and disposes it after the last test, so every
    /// test shares the device and its register values.
    /// </summary>
    public class CalibrationDeviceTests : IClassFixture<Lines>
    {
        private readonly Lines _lines;

        public CalibrationDeviceTests(Lines lines)
        {
            _lines = lines;
        }

        /// <summary>
        /// Address 1 is the one these tests expect to answer; the port is the master end of the
        /// fixture's pty pair.
        /// </summary>
        private SerialCommunicationSettings Serial(string address = "1") =>
            new SerialCommunicationSettings {Address = address, BaudRate = 115200, DataBits = 8, Parity = Parity.None, StopBits = StopBits.One, Port = _lines.MasterPort};

        private TcpCommunicationSettings Tcp() => new TcpCommunicationSettings {IpAddress = "127.0.0.1", IpPort = _lines.TcpPort.ToString()};

        private Device[] BothLines() => new[] {DeviceFactory.CreateDevice(Serial(), "Modbus RTU"), DeviceFactory.CreateDevice(Tcp(), "Modbus TCP")};

        /// <summary>
        /// Builds a tree parameter as the configurer keeps it. By default it is read as holding
        /// registers and written with a multiple-register write; either command may be passed as
        /// null.
        /// </summary>
        private static TreeParameter Configured(string valueType, ushort register, uint length, object defaultValue,
            ModbusReadCommand? read = ModbusReadCommand.ReadHoldingRegisters, ModbusWriteCommand? write = ModbusWriteCommand.WriteMultipleRegisters) =>
            new TreeParameter(1, 0, Guid.NewGuid(), valueType)
            {
                DefaultValue = defaultValue,
                Communication = new ModbusCommunication {Registry = register, Length = length, ModbusReadCommand = read, ModbusWriteCommand = write}
            };

        [Fact]
        public async Task DeviceFromHandOverSettingsAnswersOnlineWithItsIdentity()
        {
            foreach (var device in BothLines())
            {
                Assert.Same(device, device.DeviceCommunication.CurrentDevice);
                Assert.Equal(DeviceOnlineStatus.Online, await device.DeviceCommunication.CheckIsOnline());
                var communication = (DeviceModbusCommunication) device.DeviceCommunication;
                Assert.Equal(Lines.DeviceName, communication.Dev);
                Assert.Equal(Lines.DeviceVersion, communication.Ver);
                Assert.Equal(Lines.FactoryId, communication.Id);
            }
        }

        [Fact]
        public async Task SilentDeviceIsOfflineAndOtherProtocolsAreRefused()
        {
            // Nothing answers at address 7, so the device stays offline and its name stays null.
            var silent = DeviceFactory.CreateDevice(Serial("7"), "Modbus RTU");
            Assert.Equal(DeviceOnlineStatus.Offline, await silent.DeviceCommunication.CheckIsOnline());
            Assert.Null(((DeviceModbusCommunication) silent.DeviceCommunication).Dev);
            // Pins down factory rules: TCP settings for an RTU protocol fail on a cast, an unknown
            // protocol name is an argument error, and the Jalmenex protocol is recognised but not
            // implemented.
            Assert.Throws<InvalidCastException>(() => DeviceFactory.CreateDevice(Tcp(), "Modbus RTU"));
            Assert.Throws<ArgumentException>(() => DeviceFactory.CreateDevice(Serial(), "Profibus"));
            Assert.Throws<NotImplementedException>(() => DeviceFactory.CreateDevice(Serial(), "Jalmenex"));
        }

        [Fact]
        public async Task ConfiguredParameterIsWrittenAndReadOverRtuAndTcp()
        {
            foreach (var device in BothLines())
            {
                var gain = device.ParameterConvertor.Convert(Configured("Float", 20, 2, 0m));
                // Input register 5, which Lines preset to 4321; no write command is given for it.
                var signal = device.ParameterConvertor.Convert(Configured("Uinteger", 5, 1, 0UL, ModbusReadCommand.ReadInputRegisters, null));
                Assert.Equal(ElementType.Float, gain.ParameterType);

                gain.Value = 12.5m;
                var written = await device.DeviceCommunication.WriteParameters(new[] {gain});
                Assert.Equal(ReadWriteStatus.Success, written.Status);
                // 12.5 as a single-precision float is 0x41480000. The expectation at register 21
                // shows the high word goes to the second register of the pair, leaving register 20
                // at 0; both passes write the same value.
                Assert.Equal(0x4148, _lines.Device.Value("holding", 21));

                // Reads both parameters in one call; the result is keyed by parameter object.
                var read = await device.DeviceCommunication.ReadParametersValues(new[] {gain, signal});
                Assert.Equal(12.5m, read[gain]);
                Assert.Equal(4321UL, read[signal]);

                // The configurer's read (Device.ReadParameters) updates the values from the device.
                var updated = await device.DeviceCommunication.UpdateParameters(new[] {signal});
                // Unlike ReadParametersValues, this stores the read value in the parameter itself,
                // which signal.Value then shows.
                Assert.Equal(ReadWriteStatus.Success, updated.Status);
                Assert.Equal(4321UL, signal.Value);
            }
        }

        [Fact]
        public void ConversionFollowsTheConfiguredTypeAndCommands()
        {
            var convertor = DeviceFactory.CreateDevice(Tcp(), "Modbus TCP").ParameterConvertor;

            // The lowercase type name is expected to map to FixPoint, and the default value
            // converts to the configurer's FixPoint with the same fields.
            var fixPoint = convertor.Convert(Configured("fixpoint", 30, 1, new Jalmenex.CommonConfiguration.DataTypes.FixPoint(1234, 2)));
            Assert.Equal(ElementType.FixPoint, fixPoint.ParameterType);
            Assert.Equal(new Configurer.CommonObjects.ValueTypes.FixPoint(1234, 2), fixPoint.Value);
            // The default holding-register read command selects the holding-register communication
            // class.
            Assert.IsType<Adjustment.ModbusConfigurations.Communications.ModbusHoldingRegistryCommunication>(fixPoint.CommunicationParameters);

            // With neither a read nor a write command there is no communication object at all.
            Assert.Null(convertor.Convert(Configured("Integer", 31, 1, 5L, null, null)).CommunicationParameters);
            // A type name with no matching element type is refused.
            Assert.Throws<ArgumentException>(() => convertor.Convert(Configured("Colour", 32, 1, null)));
        }

        [Fact]
        public async Task WriteThatFailsPartwayIsPartialAndOneThatAlwaysFailsIsAFailure()
        {
            var device = DeviceFactory.CreateDevice(Tcp(), "Modbus TCP");
            var good = device.ParameterConvertor.Convert(Configured("Float", 20, 2, 0m));
            var missing = device.ParameterConvertor.Convert(Configured("Float", 90, 2, 0m));
            good.Value = 1.5m;
            missing.Value = 2.5m;

            // One success and one failure give PartialSuccess, listing only the failed parameter
            // and carrying the generic write error text.
            var partial = await device.DeviceCommunication.WriteParameters(new[] {good, missing});
            Assert.Equal(ReadWriteStatus.PartialSuccess, partial.Status);
            Assert.Equal(new[] {missing}, partial.FailedParameters);
            Assert.Equal(FenleLix.Localization.Properties.Resources.WriteUnknownError, partial.Message);

            // When every parameter in the call fails, the status is Fail instead.
            var failed = await device.DeviceCommunication.WriteParameters(new[] {missing});
            Assert.Equal(ReadWriteStatus.Fail, failed.Status);
        }

        [Fact]
        public void ConverterErrorCodesComeBackAsTheirTexts()
        {
            // A four-byte float whose view reports device error codes, given the texts to show for
            // them.
            var converter = ModbusConverterFactory.GetConverter(ElementType.Float, 4, ElementDesiredView.FloatWithErrorCode, ErrorCodeStringCollection.Strings);
            // The error code sits in the fourth byte with the others zero; code 240 maps to its
            // own resource text.
            Assert.Equal(ErrorCodeResources.Err240, converter.Convert(new byte[] {0, 0, 0, 0xF0}));
            Assert.False(string.IsNullOrEmpty(ErrorCodeResources.Err240));
            // For 241 the test only requires a text that contains the code.
            Assert.Contains("241", (string) converter.Convert(new byte[] {0, 0, 0, 0xF1}));
            // The bytes 00 00 48 41, read least significant byte first, form 0x41480000, which is
            // 12.5.
            Assert.Equal(12.5m, converter.Convert(new byte[] {0, 0, 0x48, 0x41}));
            Assert.Equal(ErrorCodeResources.Err, ErrorCodeStringCollection.Strings[0]);
        }

        [Fact]
        public void IpTextLosesItsLeadingZeros()
        {
            // Each dotted part drops its leading zeros but keeps one digit, so 000 and 00 become
            // 0.
            Assert.Equal("192.168.1.10", "192.168.001.010".TrimLeadingZero());
            Assert.Equal("10.0.0.1", "010.000.00.1".TrimLeadingZero());
        }
    }
}
