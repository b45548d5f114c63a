/*
 * Tests of the JSON5 calibration tree provider. Each test writes a localization file and a tree
 * file into a fresh temp folder through Catalog, loads that folder with the provider from
 * CalibrationTreeProviderFactory, and checks the result: parsed nodes, switching language,
 * refusing a bad tree, Jalmenex communication, the validator's log and coefficient limits. Tree
 * builds one sensor with one channel, two points and a chosen number of identical coefficients.
 */
using System;
using System.IO;
using System.Linq;
using Calibration.Configuration;
using Calibration.Configuration.CalibrationTree;
using Calibration.Configuration.CalibrationTree.ContainerSystem;
using Calibration.Configuration.Communications;
using Calibration.Configuration.DataTypes;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.CommonConfiguration.Communications.JalmenexDataType;
using Xunit;

public class CalibrationTreeTests
{
    /// <summary>
    /// Tree values such as "a:pt" resolve through these keys, as the assertions show; "en" has no
    /// "deg", so the base-language fallback can be checked.
    /// </summary>
    private const string Localization = "{" +
        " \"ru\": { \"dev\": \"Прибор\", \"in\": \"Входы\", \"pt\": \"Датчик\", \"deg\": \"град\", \"ch\": \"Канал \" }," +
        " \"en\": { \"dev\": \"Device\", \"in\": \"Inputs\", \"pt\": \"Sensor\", \"ch\": \"Channel \" } }";

    /// <summary>
    /// Its read command 3 is asserted as ReadHoldingRegisters, and its access code's third part as
    /// 3.
    /// </summary>
    private const string Coefficient = "{ \"name\": \"K\", \"minValue\": 0.9, \"maxValue\": 1.1, \"error\": \"5%\", \"valueType\": \"Float\"," +
        " \"accessRule\": { \"type\": \"ContainerSystem\", \"accessParam\": { \"accessCode\": { \"param1\": 1, \"param2\": 2, \"param3\": 3 } } }," +
        " \"com\": { \"register\": 20, \"length\": 2, \"isLittleEndianWords\": true, \"readCommand\": 3, \"writeCommand\": 16 } }";

    /// <summary>
    /// The timeout text is inserted as given, so callers must end it with a comma. Any coefficient
    /// count other than two gives a channel whose coefficients and points differ.
    /// </summary>
    private static string Tree(string timeout, int coefficients) =>
        "{ \"protocol\": \"Modbus RTU\", " + timeout +
        " \"devName\": { \"value\": \"a:dev\", \"valueType\": \"String\" }," +
        " \"inputs\": { \"name\": \"a:in\", \"sensors\": [ { \"name\": \"S1\", \"fullName\": \"a:pt\", \"images\": {}, \"unit\": \"a:deg\"," +
        " \"lowLimit\": -50, \"maxLimit\": 150, \"channels\": [ { \"name\": { \"name\": \"a:ch\", \"value\": 1 }, \"settings\": [ { \"type\": \"AinH\" } ]," +
        " \"calAlg\": { \"formula\": 1, \"coeffs\": [ " + string.Join(", ", Enumerable.Repeat(Coefficient, coefficients)) + " ]," +
        " \"points\": [ { \"value\": 0 }, { \"value\": 100 } ] } } ] } ] } }";

    private static string Catalog(string tree)
    {
        // Each call gets its own folder, so trees from different calls never mix.
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "a_localization.json"), Localization);
        File.WriteAllText(Path.Combine(folder, "b_tree.json"), tree);
        return folder;
    }

    [Fact]
    public void LoadsTreeWithLocalizedNamesAndRefusesOneFailingTheSchema()
    {
        var folder = Catalog(Tree("\"timeout\": { \"value\": 500 },", 2));
        var provider = new CalibrationTreeProviderFactory().GetInstance(ProviderType.JSON5);

        provider.DeserializeCalibrationData(folder);
        var tree = provider.DeserializeCalibrationData(folder);

        var sensor = tree.Inputs.Sensors.Single();
        var channel = sensor.Channels.Single();
        var coefficient = channel.CalibrationAlgorithm.CalibrationCoefficients[0];
        Assert.IsType<AinH>(channel.Settings.Single());
        Assert.Equal(3, ((ContainerSystemParameter)coefficient.AccessRule).AccessParameter.AccessCode.Param3);
        var modbus = Assert.IsType<ModbusCommunication>(coefficient.Communication);
        // readCommand 3 in the JSON maps to ReadHoldingRegisters.
        Assert.Equal((20, ModbusReadCommand.ReadHoldingRegisters), (modbus.Register, modbus.ModbusReadCommand.Value));

        // English lacks "deg", which is taken from the base language.
        provider.SetDeviceLanguage("en");
        // "Channel " from the localization plus the channel value 1 gives "Channel 1". The unit
        // stays Russian because "en" has no "deg".
        Assert.Equal(("Device", "Inputs", "Sensor", "град", "Channel 1"),
            (tree.DeviceName.ParameterValue, tree.Inputs.Name, sensor.FullName, sensor.Unit, channel.ChannelName.FullName));
        provider.SetDeviceLanguage("ru");
        Assert.Equal("Датчик", sensor.FullName);

        // Replacing the "S1" string with the number 5 breaks the schema. The provider refuses the
        // tree with FileNotFoundException, as asserted.
        Assert.Throws<FileNotFoundException>(() => provider.DeserializeCalibrationData(Catalog(Tree("\"timeout\": { \"value\": 500 },", 2).Replace("\"S1\"", "5"))));
    }

    [Fact]
    public void JalmenexTreeGetsJalmenexCommunicationWithItsDataType()
    {
        // This keeps the same tree but switches the protocol to Jalmenex and replaces the Modbus
        // com object with a hash, an index and a BCD DEC_dot data type.
        var tree = Tree("\"timeout\": { \"value\": 500 },", 2).Replace("Modbus RTU", "Jalmenex").Replace(
            "{ \"register\": 20, \"length\": 2, \"isLittleEndianWords\": true, \"readCommand\": 3, \"writeCommand\": 16 }",
            "{ \"hsh\": \"r.Cf\", \"idx\": 2, \"dtype\": { \"type\": \"DEC_dot\", \"isBcd\": true } }");

        var loaded = new CalibrationTreeProviderFactory().GetInstance(ProviderType.JSON5).DeserializeCalibrationData(Catalog(tree));

        // Index 1 is the second of two identical coefficients.
        var com = (JalmenexCommunication)loaded.Inputs.Sensors[0].Channels[0].CalibrationAlgorithm.CalibrationCoefficients[1].Communication;
        Assert.Equal(("r.Cf", 2, true), (com.HashName, com.Index, ((DecDot)com.JalmenexDataType).IsBcd));
    }

    [Fact]
    public void ValidatorReportsChannelWhosePointsAndCoefficientsDiffer()
    {
        var provider = new CalibrationTreeProviderFactory().GetInstance(ProviderType.JSON5);
        var good = provider.DeserializeCalibrationData(Catalog(Tree("\"timeout\": { \"value\": 500 },", 2)));
        // Three coefficients against two points.
        var bad = provider.DeserializeCalibrationData(Catalog(Tree("\"timeout\": { \"value\": 500 },", 3)));
        provider.SetDeviceLanguage("en");
        var logs = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        // The loggers write to a new empty folder, so the single file read below holds only this
        // validation's output.
        JalmenexLogging.ReconfigLoggers(logs, logs, logs);

        Assert.True(new CalibrationTreeValidator().IsValid(good));
        Assert.False(new CalibrationTreeValidator().IsValid(bad));

        var log = File.ReadAllText(Directory.GetFiles(logs, "*", SearchOption.AllDirectories).Single());
        // With the language set to "en", the log names the bad channel and sensor in English.
        Assert.Contains("Channel 1", log);
        Assert.Contains("Sensor", log);
    }

    [Fact]
    public void CoefficientOutsideAbsoluteOrPercentageLimitsIsAnError()
    {
        // MinValue is a number and MaxValue is a string, so both forms are checked.
        CalibrationCoefficient Coefficient(string error, double value) =>
            new CalibrationCoefficient { MinValue = 10, MaxValue = "20", Error = error, Value = value };

        // With an absolute error of 0.5, the limits are 9.5 and 20.5: 20.4 passes, 20.6 and 9.4
        // fail.
        Assert.False(Coefficient("0.5", 20.4).IsError);
        Assert.True(Coefficient("0,5", 20.6).IsError);
        Assert.True(Coefficient("0.5", 9.4).IsError);
        // 5% of 20 is 1, so the limit is 21: 20.9 passes and 21.1 fails.
        Assert.False(Coefficient("5%", 20.9).IsError);
        Assert.True(Coefficient("5 %", 21.1).IsError);
        // For 21.5, the error is (21.5 − 20) / 20 = 0.075.
        Assert.Equal(0.075, Coefficient("5%", 21.5).CalculatedError, 6);
    }
}
