using Configurer.CommonObjects.ConfigurationClasses;

namespace CalibrationUtilityTool.CommonObject
{
    /// <summary>
    /// Turns a configuration-file parameter into a runtime parameter with its communication.
    /// </summary>
    public interface IParameterConvertor
    {
        Parameter Convert(Jalmenex.CommonConfiguration.TreeNodes.Parameter parameter);
    }
}
