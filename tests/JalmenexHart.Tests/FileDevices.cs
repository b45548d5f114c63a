using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Factories;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.CommonConfiguration;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.CommonConfiguration.Communications.JalmenexDataType;
using Jalmenex.CommonConfiguration.NodeOptions;
using Jalmenex.CommonConfiguration.TreeNodes;
using OwenioNet.Types;

namespace JalmenexHart.Tests
{
    /// <summary>Configuration files the tests write, and devices the factory builds from them.</summary>
    internal static class FileDevices
    {
        /// <summary>A Jalmenex device: name and version (online check), a float, an indexed int, the clock, an enum, a save-config command.</summary>
        public static DeviceConfiguration Jalmenex(string expectedName = "MK110-22")
        {
            // Parameter ids run 1 to 8 in the order the nodes are added.
            var config = DeviceConfiguration.CreateJalmenexDevice("MK110");
            config.Version = "1.0";
            // Eight ASCII characters, the length of the default name below.
            var dev = DeviceConfiguration.CreateJalmenexParameter("dev", "dev", new Ascii(8), 1);
            dev.Options.AddRange(new NodeOption[] {new OnlineCheckOption(), new DeviceInfoOption(), new ConflictCheckOption()});
            // The name the online and conflict checks compare against; a different argument makes
            // the read name disagree.
            dev.DefaultValue = expectedName;
            var ver = DeviceConfiguration.CreateJalmenexParameter("ver", "ver", new Ascii(5), 2);
            ver.Options.AddRange(new NodeOption[] {new OnlineCheckOption(), new VersionInfoOption(), new DeviceInfoOption()});
            var temperature = DeviceConfiguration.CreateJalmenexParameter("t.in", "t.in", new Float(4), 3);
            var input = DeviceConfiguration.CreateJalmenexParameter("a.in", "a.in", new I(2), 4);
            DeviceConfiguration.SetIndexParameter(input, 2);
            var clock = DeviceConfiguration.CreateJalmenexParameter("clk", "clk", new ClkFrmDateTime(6, 0, false, true), 5);
            clock.Options.Add(new TimeServiceOption());
            var output = DeviceConfiguration.CreateJalmenexParameter("r.oe", "r.oe", new Enum(1), 6);
            DeviceConfiguration.AttachEnumeration(output, new Dictionary<int, string> {[0] = "off", [1] = "on"});
            // The save-config command: read-only, with 1 as the value it sends.
            var apply = DeviceConfiguration.CreateJalmenexParameter("apl", "apl", new U(1), 7);
            apply.Options.Add(new SaveConfigServiceOption(1));
            apply.DefaultValue = 1UL;
            apply.IsReadOnly = true;
            var missing = DeviceConfiguration.CreateJalmenexParameter("x.un", "x.un", new U(2), 8);
            config.Nodes.AddRange(new Node[] {dev, ver, temperature, input, clock, output, apply, missing});
            return config;
        }

        /// <summary>A HART device: PV (command 1), damping (15/34), PV zero (43), reboot (42).</summary>
        public static DeviceConfiguration Hart()
        {
            var config = new DeviceConfiguration {Name = "PD100", Version = "1.0", Protocol = new Protocol("HART", new[] {Channels.Com})};
            // Every node is a Float with default 0; a null command or parameter leaves that
            // direction without a HART command.
            Parameter Node(int id, string name, HartReadCommand? read, HartParameter? readParameter, HartWriteCommand? write, HartParameter? writeParameter) =>
                new Parameter(id, 0, System.Guid.NewGuid(), ConfigValueType.Float.ToString())
                {
                    Name = name, DefaultValue = 0f,
                    Communication = new HartCommunication {HartReadCommand = read, HartReadParameter = readParameter, HartWriteCommand = write, HartWriteParameter = writeParameter}
                };
            var pv = Node(1, "PV", HartReadCommand.Command1, HartParameter.PrimaryVariableValue, null, null);
            pv.Options.Add(new RebootOption());
            config.Nodes.AddRange(new Node[]
            {
                pv,
                Node(2, "Damping", HartReadCommand.Command15, HartParameter.DampingValue, HartWriteCommand.Command34, HartParameter.DampingValue),
                Node(3, "Zero", null, null, null, HartParameter.PrimaryVariableZero)
            });
            return config;
        }

        /// <summary>Writes the file, reads it back and builds the device on the line.</summary>
        public static Device Build(DeviceConfiguration config, string folder, IDeviceCommunicationSettings settings)
        {
            // Named after the configuration, so two configurations with the same Name in one
            // folder overwrite each other's file.
            var path = Path.Combine(folder, config.Name + ".owencfg");
            DeviceConfiguration.Serialize(config, path);
            // The round trip through the file, not the object above, is what the factory sees; no
            // additional statuses are passed.
            return DeviceFactory.CreateDevice(ConfigurationReader.ReadConfiguration(path), settings, new List<AdditionalStatus>(), "Test");
        }

        public static JalmenexSerialPortDeviceCommunicationSettings JalmenexLine(string port, int address = 16) =>
            new JalmenexSerialPortDeviceCommunicationSettings(address.ToString(), 9600, Parity.None, 8, StopBits.One, port, AddressLengthType.Bits8);
    }
}
