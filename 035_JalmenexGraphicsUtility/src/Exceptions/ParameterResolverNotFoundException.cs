/*
 * Exception for a parameter with no resolver; internal constructor, message built from the
 * parameter's Name.
 */
using Configurer.CommonObjects.ConfigurationClasses;

namespace Jalmenex.GraphicsUtility.Exceptions
{
    public class ParameterResolverNotFoundException : GraphicsUtilityExceptionBase
    {
        internal ParameterResolverNotFoundException(Parameter parameter) : base("Parameter resolver not implemented for " + parameter.Name)
        {
        }
    }
}
