namespace CalibrationUtilityTool.CommonObject.CalibrationCases
{
    /// <summary>
    /// Marks a part that a calibration plug-in supplies.
    /// </summary>
    public interface ICalibrationPlg
    {
    }
}
