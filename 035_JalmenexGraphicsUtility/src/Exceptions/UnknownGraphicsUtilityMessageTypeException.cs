/*
 * Exception for an unknown message type; the given text is appended to a fixed prefix.
 */
namespace Jalmenex.GraphicsUtility.Exceptions
{
    public class UnknownGraphicsUtilityMessageTypeException : GraphicsUtilityExceptionBase
    {
        public UnknownGraphicsUtilityMessageTypeException(string message) : base("Unknown graphics utility message type " + message)
        {
        }
    }
}
