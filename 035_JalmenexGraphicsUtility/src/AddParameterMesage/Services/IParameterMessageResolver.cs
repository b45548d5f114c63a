/*
 * Declares a resolver that reports whether it handles a Parameter and, for such a parameter,
 * builds the matching ParameterMessage.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;

namespace Jalmenex.GraphicsUtility.AddParameterMesage.Services;

public interface IParameterMessageResolver
{
    bool IsParameterSatisfied(Parameter parameter);

    ParameterMessage GetParameterMessage(Parameter parameter);
}
