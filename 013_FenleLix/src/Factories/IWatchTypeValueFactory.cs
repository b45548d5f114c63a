/*
 * Contract that turns a configuration Parameter into a watch-library IValue.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using WatchCommonAccessLibrary;

namespace FenleLix.Factories
{
    public interface IWatchTypeValueFactory
    {
        IValue CreateComplexValue(Parameter parameter);
    }
}
