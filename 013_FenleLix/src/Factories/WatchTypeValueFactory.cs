using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ValueTypes;
using FenleLix.Classes;
using WatchCommonAccessLibrary;

namespace FenleLix.Factories
{
    /// <summary>
    /// Wraps an enumeration, a fixed-point number or a bit mask for its watch template; any other
    /// value is shown as it is.
    /// </summary>
    public class WatchTypeValueFactory : IWatchTypeValueFactory
    {
        public IValue CreateComplexValue(Parameter parameter)
        {
            if (parameter.DesiredView == ElementDesiredView.Bin)
            {
                return new WatchValueBitMask(parameter);
            }
            switch (parameter.Value)
            {
                case EnumValue enumValue:
                    return new WatchValueEnum(enumValue);
                case FixPoint fixPoint:
                    return new WatchValueFixPoint(fixPoint);
                default:
                    return new SimpleValue(parameter.Value);
            }
        }
    }
}
