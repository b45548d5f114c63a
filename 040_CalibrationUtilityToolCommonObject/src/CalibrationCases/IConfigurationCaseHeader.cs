/*
 * Identifies a listed calibration case by its name and an optional id.
 */
namespace CalibrationUtilityTool.CommonObject.CalibrationCases
{
    public interface IConfigurationCaseHeader
    {
        int? Id { get; }

        string Name { get; }
    }
}
