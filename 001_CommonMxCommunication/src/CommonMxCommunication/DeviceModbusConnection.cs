using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Adjustment.CommonMxCommunication.ExtensionMethods;
using Adjustment.CommonMxCommunication.Services;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Converters;
using CommonMxCommunication.Factories;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using Modbus.Device;

namespace CommonMxCommunication
{
    /// <summary>
    /// Reads an Mx device over Modbus holding registers: its identification strings (16 registers
    /// each, cp1251, two characters a register, low byte first), its protocol version and its
    /// encrypted program image, which is decoded into the device's parameter tree.
    /// </summary>
    public class DeviceModbusConnection
    {
        public const int ModbusReadTimeout = 1500;
        public const int ModbusWriteTimeout = 1500;

        public const ushort DeviceNameRegister = 0xF000;
        public const ushort FirmwareVersionRegister = 0xF010;
        public const ushort ProtocolVersionRegister = 0xF020;
        public const ushort FactoryNumberRegister = 0xF084;
        public const ushort StringLength = 16;

        /// <summary>
        /// Two registers, low word first: the length of the program image in bytes.
        /// </summary>
        public const ushort ProgramLengthRegister = 0xF030;

        /// <summary>
        /// First register of the program image, two bytes a register, low byte first.
        /// </summary>
        public const ushort ProgramStartRegister = 0xE000;

        private const ushort RegistersPerRequest = 120;

        /// <summary>
        /// Types a serialized Mx device holds beside the common objects.
        /// </summary>
        public static IEnumerable<Type> KnownTypes { get; } = new List<Type>
        {
            typeof(ParameterCommunication),
            typeof(UnsignedModbusConverter),
            typeof(SignedModbusConverter),
            typeof(FloatModbusConveter),
            typeof(FixPointConverter),
            typeof(EnumConverter),
            typeof(DateConveter),
            typeof(DateTimeConveter),
            typeof(TimeConverter),
            typeof(TimeZoneConverter),
            typeof(StringConverter),
            typeof(StreamConveter),
            typeof(IpAddressConverter),
            typeof(DecimalWithErrorCodeConveter<FloatModbusConveter>),
            typeof(CalibrationContainerService),
            typeof(TypeSensorService),
            typeof(Services.MxPasswordService),
            typeof(Services.MxArchiveService),
            typeof(Services.MxCalibrationService),
            typeof(Services.MxUniversalGatewayService),
            typeof(Services.MxSnifferService),
            typeof(Services.MxReadWriteService),
            typeof(Services.FirmwareUpdateService),
            typeof(Services.FirmwareAutoUpdateService)
        };

        private readonly ModbusMaster _master;
        private readonly byte _slaveAddress;
        private readonly object _addition;

        public DeviceModbusConnection(ModbusMaster master, byte slaveAddress, object addition)
        {
            _master = master;
            _slaveAddress = slaveAddress;
            _addition = addition;
        }

        public DeviceModbusConnection(ModbusMaster master, byte slaveAddress) : this(master, slaveAddress, null)
        {
        }

        public static async Task<string> GetStringFromRegister(ModbusMaster master, byte slaveAddress, ushort register, ushort length)
        {
            var registers = await master.ReadHoldingRegistersAsync(slaveAddress, register, length);
            return Encoding.GetEncoding(1251).GetString(registers.FromModbusUshorts().Where(b => b != 0).ToArray()).TrimEnd();
        }

        public Task<Device> ReadConfigurationAsync(MxDeviceCommunication communication, string password, CancellationToken cancellationToken)
        {
            return ReadConfigurationAsync(communication, password, new List<AdditionalStatus>(), cancellationToken);
        }

        /// <summary>
        /// Fills the communication's identification, reads and decodes the program with the
        /// password, registers the device services and builds the device on the communication.
        /// </summary>
        public async Task<Device> ReadConfigurationAsync(MxDeviceCommunication communication, string password,
            List<AdditionalStatus> statuses, CancellationToken cancellationToken)
        {
            var deviceName = await GetStringFromRegister(_master, _slaveAddress, DeviceNameRegister, StringLength);
            var firmwareVersion = await GetStringFromRegister(_master, _slaveAddress, FirmwareVersionRegister, StringLength);
            var factoryNumber = await GetStringFromRegister(_master, _slaveAddress, FactoryNumberRegister, StringLength);
            var protocolVersion = await GetStringFromRegister(_master, _slaveAddress, ProtocolVersionRegister, StringLength);
            cancellationToken.ThrowIfCancellationRequested();

            communication.Dev = deviceName;
            communication.Ver = firmwareVersion;
            communication.Id = factoryNumber;
            communication.ProtocolVersion = protocolVersion;

            var program = await ReadProgramAsync(cancellationToken);
            var mxDevice = new DeviceSerializer(program, deviceName, protocolVersion, statuses).ReadConfiguration(password);

            AnalystsFactory.GetDeviceFunctionAnalyst(protocolVersion, _addition).ServiceAnalysys(mxDevice, communication, statuses);
            if (communication.GetService<IPasswordService>() is IPasswordService passwordService)
                passwordService.CurrentSessionPassword = password;
            var treeOptionAnalist = AnalystsFactory.GetTreeOptionAnalist(protocolVersion);
            foreach (var node in mxDevice.AllNodesFlatten)
            {
                treeOptionAnalist.SetNodeOptions(node, statuses);
            }

            var device = new DeviceConstructor().ConstructDevice(mxDevice, communication, statuses);
            // A program the password opens is protected: the device keeps the password's hash, as the
            // password setter gives it, so a project locks it when opened.
            if (!string.IsNullOrEmpty(password))
                device.Key = new Jalmenex.Common.Tools.Crypto.CryptoService().GenerateHash(password);
            return device;
        }

        /// <summary>
        /// As ReadConfigurationAsync, for a search: a device whose program the password does not
        /// open is found all the same, without its tree, with the status that asks for the password
        /// (the add-devices grid takes one and reads the device again with it).
        /// </summary>
        public async Task<Device> FindConfigurationAsync(MxDeviceCommunication communication, string password,
            List<AdditionalStatus> statuses, CancellationToken cancellationToken)
        {
            try
            {
                return await ReadConfigurationAsync(communication, password, statuses, cancellationToken);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                statuses.Add(new AdditionalStatus(ErrorLevel.AuthenticationRequired,
                    FenleLix.Localization.Properties.Resources.ConfigurationProtocol_AdditionalInfoPasswordRequired));
                return new Device(null, communication, communication.Dev, statuses);
            }
        }

        internal async Task<byte[]> ReadProgramAsync(CancellationToken cancellationToken)
        {
            var lengthRegisters = await _master.ReadHoldingRegistersAsync(_slaveAddress, ProgramLengthRegister, 2);
            var length = BitConverter.ToInt32(lengthRegisters.FromModbusUshorts(), 0);
            var registerCount = (length + 1) / 2;
            var registers = new List<ushort>(registerCount);
            while (registers.Count < registerCount)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var count = (ushort) Math.Min(RegistersPerRequest, registerCount - registers.Count);
                registers.AddRange(await _master.ReadHoldingRegistersAsync(_slaveAddress,
                    (ushort) (ProgramStartRegister + registers.Count), count));
            }
            return registers.ToArray().FromModbusUshorts().Take(length).ToArray();
        }

        /// <summary>
        /// Writes a program image and its length where ReadProgramAsync reads them.
        /// </summary>
        internal async Task WriteProgramAsync(byte[] program)
        {
            await _master.WriteMultipleRegistersAsync(_slaveAddress, ProgramLengthRegister, BitConverter.GetBytes(program.Length).ToModbusUshorts());
            var registers = program.ToModbusUshorts();
            for (var i = 0; i < registers.Length; i += RegistersPerRequest)
            {
                await _master.WriteMultipleRegistersAsync(_slaveAddress, (ushort) (ProgramStartRegister + i),
                    registers.Skip(i).Take(RegistersPerRequest).ToArray());
            }
        }
    }
}
