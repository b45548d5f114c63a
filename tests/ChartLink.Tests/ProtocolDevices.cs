using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Adjustment.CommonCommunication.Communications;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Factories;
using CommonMxCommunication.Communications;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Factories;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using Jalmenex.CommonConfiguration;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.CommonConfiguration.TreeNodes;
using MxCommunicationRS.Communications;
using Node = Jalmenex.CommonConfiguration.TreeNodes.Node;
using OwenioNet.Types;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;
using JalmenexTypes = Jalmenex.CommonConfiguration.Communications.JalmenexDataType;
using Parameter = Configurer.CommonObjects.ConfigurationClasses.Parameter;

namespace ChartLink.Tests
{
    /// <summary>
    /// Devices of each protocol, built by the protocol classes from a configuration as the
    /// configurer builds them. No line is opened: the chart gets the settings, not values.
    /// </summary>
    internal static class ProtocolDevices
    {
        public const int ModbusTcpPort = 15702;

        /// <summary>MV210 on Modbus TCP 127.0.0.1:15702: Level (float, holding 0x1A) and Mode (enum, input 0x20).</summary>
        public static Device ModbusTcp()
        {
            // Built offline from its file, then joined to its line, as a replaced connection is.
            var offline = ModbusOffline();
            return new Device(offline.RootParameterCatalogue,
                new DeviceModbusTcpCommunication(IPAddress.Loopback, ModbusTcpPort, new Dictionary<string, IDeviceService>()), "MV210");
        }

        /// <summary>The MV210 added from its file without a line (the offline communication).</summary>
        public static Device ModbusOffline()
        {
            var config = new DeviceConfiguration {Name = "MV210", Protocol = new Protocol("Modbus TCP", new[] {Channels.TcpIp})};
            var level = new Jalmenex.CommonConfiguration.TreeNodes.Parameter(1, 0, Guid.NewGuid(), ConfigValueType.Float.ToString())
            {
                Name = "Level", DefaultValue = 1.5f,
                Communication = new ModbusCommunication {Registry = 0x1A, Length = 2, IsLittleEndianWords = false}
            };
            var mode = new Jalmenex.CommonConfiguration.TreeNodes.Parameter(2, 0, Guid.NewGuid(), ConfigValueType.Enumeration.ToString())
            {
                Name = "Mode", DefaultValue = 1,
                Communication = new ModbusCommunication {Registry = 0x20, Length = 1, ModbusReadCommand = ModbusReadCommand.ReadInputRegisters}
            };
            DeviceConfiguration.AttachEnumeration(mode, new Dictionary<int, string> {[0] = "stop", [1] = "run"});
            config.Nodes.AddRange(new Node[] {level, mode});
            return DeviceFactory.CreateDevice(config, "Offline", "Test");
        }

        /// <summary>MK110 at address 16 (8-bit) on /tmp/ChartLink.Tests/jalmenex: t.in (float) and r.oe (enum).</summary>
        public static Device JalmenexSerial()
        {
            var config = DeviceConfiguration.CreateJalmenexDevice("MK110");
            config.Version = "1.0";
            var temperature = DeviceConfiguration.CreateJalmenexParameter("t.in", "t.in", new JalmenexTypes.Float(4, false), 1);
            var output = DeviceConfiguration.CreateJalmenexParameter("r.oe", "r.oe", new JalmenexTypes.Enum(1), 2);
            DeviceConfiguration.AttachEnumeration(output, new Dictionary<int, string> {[0] = "off", [1] = "on"});
            config.Nodes.AddRange(new Node[] {temperature, output});
            return DeviceFactory.CreateDevice(config,
                new JalmenexSerialPortDeviceCommunicationSettings("16", 9600, Parity.None, 8, StopBits.One, "/tmp/ChartLink.Tests/jalmenex", AddressLengthType.Bits8),
                new List<AdditionalStatus>(), "Test");
        }

        /// <summary>PD100 at polling address 2 on /tmp/ChartLink.Tests/hart: PV by command 1.</summary>
        public static Device HartSerial()
        {
            var config = new DeviceConfiguration {Name = "PD100", Version = "1.0", Protocol = new Protocol("HART", new[] {Channels.Com})};
            config.Nodes.Add(new Jalmenex.CommonConfiguration.TreeNodes.Parameter(1, 0, Guid.NewGuid(), ConfigValueType.Float.ToString())
            {
                Name = "PV", DefaultValue = 0f,
                Communication = new HartCommunication {HartReadCommand = HartReadCommand.Command1, HartReadParameter = HartParameter.PrimaryVariableValue}
            });
            return DeviceFactory.CreateDevice(config,
                new SerialPortDeviceCommunicationSettings("2", 1200, Parity.Odd, 8, StopBits.One, "/tmp/ChartLink.Tests/hart"),
                new List<AdditionalStatus>(), "Test");
        }

        /// <summary>An Mx device at Modbus address 5 on /tmp/ChartLink.Tests/mx: Temperature (float with error codes, register 0x30).</summary>
        public static Device MxSerial()
        {
            var root = new ParameterCatalogue("Device", "1", new[] {0}, null, null, null, new IOption[0], AccessRights.ReadWrite);
            // As the Mx core makes a configured parameter's link: the converter by type and view.
            var converter = ModbusConverterFactory.GetConverter(ElementType.Float, 4, ElementDesiredView.FloatWithErrorCode, ErrorCodeStringCollection.Strings);
            var communication = new ParameterCommunication(0, Guid.NewGuid(), 0x30, 4, ValueTypes.Float, converter);
            root.Parameters.Add(new Parameter("Temperature", ElementType.Float, communication, 21.5m, root));
            return new Device(root, new MxRsDeviceCommunication("5", 115200, Parity.None, 8, StopBits.One, "/tmp/ChartLink.Tests/mx"), "MX-210");
        }
    }
}
