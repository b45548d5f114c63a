using Calibration.Configuration.TreeNodes;

namespace CalibrationCaseCommon.ViewModels
{
    /// <summary>
    /// What a calibration characteristic calibrates: direction, parameter and case strategy.
    /// </summary>
    public interface ICalibrationDescription
    {
        TypeDirectionIO Direction { get; }

        string CalibrationParameterName { get; }

        string CalibrationParameterType { get; }

        string CalibrationCase { get; }
    }
}
