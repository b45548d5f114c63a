/*
 * Writes device description files into catalogue/device/version folders under a given root. Device
 * and Add build each DeviceConfiguration in memory, and the private Write serializes it as
 * name.owencfg, putting the version map beside it as name.json when one is given. Write(root) lays
 * out two MV110 versions and a PD100 that has no map plus a non-description file.
 * SavedJalmenexDevice instead serializes a configuration next to Bench.Root and returns a
 * FileDeviceConfiguration that points at that file. PathOf rebuilds the path the private Write
 * produces, but under Bench.Root rather than a passed root.
 */
using System;
using System.IO;
using Configurer.CommonObjects.ConfigurationClasses;
using Jalmenex.CommonConfiguration;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.CommonConfiguration.Communications.JalmenexDataType;
using Jalmenex.CommonConfiguration.NodeOptions;
using Jalmenex.CommonConfiguration.TreeNodes;

namespace FileConfig.Tests
{
    /// <summary>
    /// Description folders as the configurer's installer lays them out:
    /// catalogue / device / version / device.owencfg, with the version map device.json beside it.
    /// MV110 (catalogue ModulesAI) has versions 1.0 and 2.0 (2.0 adds "Hysteresis") for firmware 1
    /// and 2; PD100 (catalogue Sensors) checks a register that the stand-in does not hold.
    /// </summary>
    public static class Descriptions
    {
        public const string VersionMap = "{\"versions\":[{\"configVersion\":\"1.0\",\"firmwareVersion\":\"1\"},{\"configVersion\":\"2.0\",\"firmwareVersion\":\"2\"}]}";

        public static void Write(string root)
        {
            // Both MV110 versions get the same map, so each version folder holds an identical
            // MV110.json.
            Write(root, "ModulesAI", Mv110("1.0"), VersionMap);
            Write(root, "ModulesAI", Mv110("2.0"), VersionMap);
            var pd100 = Device("PD100", "1.0");
            Add(pd100, 1, "Firmware", "Uinteger", 50, 1, null, new OnlineCheckOption(), new VersionInfoOption());
            Write(root, "Sensors", pd100, null);
            // This runs after the PD100 write, because that write creates the version folder; the
            // text file then sits beside PD100.owencfg.
            File.WriteAllText(Path.Combine(root, "Sensors", "PD100", "1.0", "readme.txt"), "not a description");
        }

        /// <summary>
        /// A Jalmenex-protocol description saved outside the catalogues, as a project refers to it;
        /// its "Name" is checked to tell the device online, its "Hardware" parameter asks for the
        /// device-information service.
        /// </summary>
        public static FileDeviceConfiguration SavedJalmenexDevice()
        {
            var config = Device("TC100", "1.0");
            config.Protocol = new Jalmenex.CommonConfiguration.Protocol {Name = "Jalmenex"};
            var name = DeviceConfiguration.CreateJalmenexParameter("Name", "dev", new Ascii(5), 1);
            name.Options.Add(new OnlineCheckOption());
            var hardware = DeviceConfiguration.CreateJalmenexParameter("Hardware", "hard", new U(2, false), 2);
            hardware.Options.Add(new DeviceInfoOption());
            config.Nodes.AddRange(new Node[] {name, hardware});
            // The file goes into the parent of Bench.Root, so it lies outside every catalogue
            // folder under the root.
            var file = Path.Combine(Path.GetDirectoryName(Bench.Root), "TC100.owencfg");
            DeviceConfiguration.Serialize(config, file);
            // The entry reuses the serialized configuration's UniqueId and Hash, so it matches the
            // file written just above.
            return new FileDeviceConfiguration(config.UniqueId, "TC100", "TC100", "Saved", "1.0", config.Hash, file);
        }

        public static string PathOf(string catalogue, string name, string version) =>
            Path.Combine(Bench.Root, catalogue, name, version, name + ".owencfg");

        private static DeviceConfiguration Mv110(string version)
        {
            var config = Device("MV110", version);
            Add(config, 1, "Firmware", "Uinteger", 0, 1, null, new OnlineCheckOption(), new VersionInfoOption());
            // The value 110u is stored as the parameter's default.
            Add(config, 2, "Device type", "Uinteger", 1, 1, 110u, new ConflictCheckOption());
            // Setpoint spans two registers from 2, so the 2.0-only Hysteresis starts at register
            // 4.
            Add(config, 3, "Setpoint", "Float", 2, 2, null);
            if (version == "2.0")
                Add(config, 4, "Hysteresis", "Uinteger", 4, 1, null);
            return config;
        }

        /// <summary>
        /// Each call draws a new Guid, so the two MV110 versions get different UniqueIds; the Hash
        /// joins name and version, e.g. "MV110" and "1.0" give "MV1101.0".
        /// </summary>
        private static DeviceConfiguration Device(string name, string version) => new DeviceConfiguration
        {
            UniqueId = Guid.NewGuid(), Name = name, Version = version, Hash = name + version,
            Protocol = new Jalmenex.CommonConfiguration.Protocol {Name = "Modbus RTU"}
        };

        private static void Add(DeviceConfiguration config, int id, string name, string type, ushort register, uint length, object defaultValue,
            params NodeOption[] options)
        {
            var parameter = new Jalmenex.CommonConfiguration.TreeNodes.Parameter(id, 0, Guid.NewGuid(), type)
            {
                Name = name,
                Communication = new ModbusCommunication {Id = Guid.NewGuid(), Registry = register, Length = length}
            };
            // With null, whatever default the Parameter constructor sets is kept.
            if (defaultValue != null)
                parameter.DefaultValue = defaultValue;
            parameter.Options.AddRange(options);
            config.Nodes.Add(parameter);
        }

        private static void Write(string root, string catalogue, DeviceConfiguration config, string versionMap)
        {
            var folder = Path.Combine(root, catalogue, config.Name, config.Version);
            // CreateDirectory makes any missing parent folders and does nothing if the folder
            // exists, so the second MV110 call only adds a sibling version folder.
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, config.Name + ".owencfg");
            DeviceConfiguration.Serialize(config, file);
            // ChangeExtension turns MV110.owencfg into MV110.json; with a null map, as for PD100,
            // no json is written.
            if (versionMap != null)
                File.WriteAllText(Path.ChangeExtension(file, "json"), versionMap);
        }
    }
}
