using Calibration.Configuration;
using CalibrationUtilityTool.CommonObject.DeviceMap;

namespace CalibrationUtilityTool.CommonObject.CalibrationCases
{
    /// <summary>
    /// MEF contract of a calibration-case plug-in; exported with the metadata "TypeName".
    /// </summary>
    public interface ICalibrationCaseToolModule
    {
        string Title { get; }

        ICalibrationCaseTool CreateCaseTool(object parent, ConfigurationCase config, IConfigurationMap map);
    }
}
