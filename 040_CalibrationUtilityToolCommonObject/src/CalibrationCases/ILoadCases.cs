using System.Collections.ObjectModel;

namespace CalibrationUtilityTool.CommonObject.CalibrationCases
{
    public interface ILoadCases
    {
        ReadOnlyCollection<IConfigurationCaseHeader> LoadCases(CalibrationEntity entity);
    }
}
