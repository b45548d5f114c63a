/*
 * Common base for this utility's exceptions; only subclasses can construct it.
 */
namespace Jalmenex.GraphicsUtility.Exceptions
{
    using System;

    public class GraphicsUtilityExceptionBase : Exception
    {
        protected GraphicsUtilityExceptionBase(string message) : base(message)
        {

        }
    }
}
