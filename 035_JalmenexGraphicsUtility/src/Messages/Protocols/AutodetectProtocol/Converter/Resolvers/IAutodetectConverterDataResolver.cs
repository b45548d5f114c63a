/*
 * Declares a resolver that tests whether it handles a parameter and then builds that parameter's
 * autodetect converter description.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Models;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Resolvers;

public interface IAutodetectConverterDataResolver
{
    bool IsForParameter(Parameter parameter);
    AutodetectConverterDataBase GetConverterData(Parameter parameter);
}
