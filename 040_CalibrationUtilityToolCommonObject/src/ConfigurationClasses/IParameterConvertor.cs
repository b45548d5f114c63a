using Configurer.CommonObjects.ConfigurationClasses;

namespace CalibrationUtilityTool.CommonObject.ConfigurationClasses
{
    /// <summary>
    /// Turns a parameter of a calibration case into a runtime parameter with its device
    /// communication; each protocol's communication assembly supplies one.
    /// </summary>
    public interface IParameterConvertor
    {
        Parameter Convert(Calibration.Configuration.TreeNodes.Parameter parameter);
    }
}
