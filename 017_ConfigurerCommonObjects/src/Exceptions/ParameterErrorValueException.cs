/*
 * Exception with no data or message, signalling a bad parameter value by its type alone.
 */
using System;

namespace Configurer.CommonObjects.Exceptions
{
    public class ParameterErrorValueException : Exception
    {
        public ParameterErrorValueException()
        {
        }
    }
}
