/*
 * Checks the Jalmenex device configuration in four tests: reading an .owencfg file and its header,
 * a schema round trip that fills a missing default and keeps a firmware service, building a
 * Jalmenex device and writing it to a file, and the identity hashes of parameters. Files are
 * written under unique names in the temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalmenex.CommonConfiguration;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.CommonConfiguration.Communications.JalmenexDataType;
using Jalmenex.CommonConfiguration.DataTypes;
using Jalmenex.CommonConfiguration.Services;
using Jalmenex.CommonConfiguration.TreeNodes;
using Xunit;

public class JalmenexConfigurationTests
{
    /// <summary>
    /// A new GUID on each call keeps the files of different tests apart.
    /// </summary>
    private static string TempFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".owencfg");

    [Fact]
    public void LoadsOwencfgAndReadsItsHeader()
    {
        var path = TempFile();
        // The xsi:type attributes pick the node and communication classes, so the file yields a
        // Parameter with a JalmenexCommunication and a Float data type.
        File.WriteAllText(path, "<?xml version=\"1.0\"?>\n" +
            "<DeviceConfiguration xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" UniqueId=\"3f2504e0-4f89-11d3-9a0c-0305e82c3301\" Name=\"TRM\" Version=\"1.2\" Hash=\"ab12\">\n" +
            "<Protocol Name=\"Jalmenex\"><SupportedChannels><Channels>Com</Channels></SupportedChannels></Protocol>\n" +
            "<Nodes><Node xsi:type=\"Parameter\" Name=\"Temp\" TreeId=\"1\"><ValueType>Float</ValueType>" +
            "<Communication xsi:type=\"JalmenexCommunication\" HashName=\"rEAd\"><JalmenexDataType xsi:type=\"Float\" Size=\"4\" /></Communication></Node></Nodes>\n" +
            "</DeviceConfiguration>");

        var config = ConfigurationReader.ReadConfiguration(path);
        var parameter = Assert.IsType<Parameter>(config.Nodes.Single());
        Assert.Equal("Temp", parameter.Name);
        Assert.Equal("rEAd", ((JalmenexCommunication)parameter.Communication).HashName);
        Assert.IsType<Float>(((JalmenexCommunication)parameter.Communication).JalmenexDataType);

        // ReadMetaData reads only the header attributes, returning them through out values.
        ConfigurationReader.ReadMetaData(path, out var id, out var name, out var version, out var hash);
        Assert.Equal((new Guid("3f2504e0-4f89-11d3-9a0c-0305e82c3301"), "TRM", "1.2", "ab12"), (id, name, version, hash));
    }

    [Fact]
    public void SchemaSavesAndLoadsFillingDefaultsAndFirmwareService()
    {
        var schema = new ConfigurationSchema(new List<Node>(), null, new List<string>());
        var config = new DeviceConfiguration { Protocol = new Protocol { Name = "AutoDetection" } };
        // No default value is given here; after the round trip, the FixPoint type's default,
        // FixPoint(0, 0), has been filled in.
        config.Nodes.Add(new Parameter(1, 0, Guid.NewGuid(), "FixPoint") { Name = "P" });
        config.Services.Add(new FirmwareMxService { Version = "2.0", FirmwareInfoFileName = "fw.json" });

        var loaded = schema.Deserialize(schema.Serialize(config));

        Assert.Equal(new FixPoint(0, 0).ToString(), ((Parameter)loaded.Nodes.Single()).DefaultValue.ToString());
        var service = Assert.IsType<FirmwareMxService>(loaded.Services.Single());
        Assert.Equal(("2.0", "fw.json"), (service.Version, service.FirmwareInfoFileName));
    }

    [Fact]
    public void GeneratesJalmenexDeviceAndSerializesIt()
    {
        var config = DeviceConfiguration.CreateJalmenexDevice("MV110");
        // The Bool data type is saved as an enumeration whose values are named false and true,
        // with an Enum data type on its communication.
        var flag = DeviceConfiguration.CreateJalmenexParameter("Flag", "fLAg", new Bool(0, 1), 2, 1, externalId: 7);
        var value = DeviceConfiguration.CreateJalmenexParameter("Value", "vAL", new Float(4, false), 3, 1);
        // Index 5 marks the value's communication as indexed, and it reads back as IsIndexed with
        // Index 5.
        DeviceConfiguration.SetIndexParameter(value, 5);
        config.Nodes.AddRange(new[] { flag, value });
        var path = TempFile();

        DeviceConfiguration.Serialize(config, path);

        var loaded = ConfigurationReader.ReadConfiguration(path);
        var loadedFlag = (Parameter)loaded.Nodes[0];
        Assert.Equal("Enumeration", loadedFlag.ValueType);
        Assert.Equal(new[] { "false", "true" }, ((Enumeration)loadedFlag.DefaultValue).Values.Select(v => v.Name));
        Assert.IsType<Jalmenex.CommonConfiguration.Communications.JalmenexDataType.Enum>(((JalmenexCommunication)loadedFlag.Communication).JalmenexDataType);
        var loadedValue = (Parameter)loaded.Nodes[1];
        Assert.Equal("Float", loadedValue.ValueType);
        Assert.Equal((true, 5), (((JalmenexCommunication)loadedValue.Communication).IsIndexed, ((JalmenexCommunication)loadedValue.Communication).Index));
    }

    [Fact]
    public void IdentityHashesMatchForEqualParametersOnly()
    {
        // Builds parameters from a hash name and a channel index, each with the default value 10u,
        // so two calls with the same arguments give equal parameters.
        Parameter Make(string hash, int index)
        {
            var p = DeviceConfiguration.CreateJalmenexParameter("X", hash, new U(2, false), 1);
            DeviceConfiguration.SetIndexChannel(p, index);
            p.DefaultValue = 10u;
            return p;
        }

        Assert.Equal(Make("a.b", 1).GetIdentityHashCode(), Make("a.b", 1).GetIdentityHashCode());
        Assert.Equal(Make("a.b", 1).GetIdentityHashCodeMd5(), Make("a.b", 1).GetIdentityHashCodeMd5());
        // When only the channel index differs, the MD5 identity changes.
        Assert.NotEqual(Make("a.b", 1).GetIdentityHashCodeMd5(), Make("a.b", 2).GetIdentityHashCodeMd5());
        // Passing 11u to the MD5 hash gives a different result from the call without it.
        Assert.NotEqual(Make("a.b", 1).GetIdentityHashCodeMd5(), Make("a.b", 1).GetIdentityHashCodeMd5(11u));
    }
}
