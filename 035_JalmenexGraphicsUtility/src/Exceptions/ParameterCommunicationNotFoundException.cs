/*
 * Exception for a parameter whose communication is not found; carries only the caller's text.
 */
namespace Jalmenex.GraphicsUtility.Exceptions
{
    using Configurer.CommonObjects.ProjectClasses;

    public class ParameterCommunicationNotFoundException : GraphicsUtilityExceptionBase
    {
        public ParameterCommunicationNotFoundException(string message) : base(message)
        {

        }
    }
}
