/*
 * Contract that builds an ITypableValue from either a configuration Parameter or an Attribute,
 * through two overloads.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using PluginsCommonAccessLibrary;

namespace FenleLix.Factories
{
    public interface ITypableValueFactory
    {
        ITypableValue CreateITypableValue(Parameter parameter);

        ITypableValue CreateITypableValue(Attribute attribute);
    }
}
