/*
 * Loads the headers of the calibration cases kept for one calibration entity as a read-only list.
 */
using System.Collections.ObjectModel;
using CalibrationUtilityTool.CommonObject.CalibrationCases;

namespace CalibrationUtilityTool.CommonObject
{
    public interface ILoadCases
    {
        ReadOnlyCollection<IConfigurationCaseHeader> LoadCases(CalibrationEntity entity);
    }
}
