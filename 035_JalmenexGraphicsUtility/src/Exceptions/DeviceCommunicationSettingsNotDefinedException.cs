/*
 * Exception for missing device communication settings; it only forwards the caller's text as the
 * message.
 */
namespace Jalmenex.GraphicsUtility.Exceptions
{
    using Configurer.CommonObjects.ProjectClasses;

    public class DeviceCommunicationSettingsNotDefinedException : GraphicsUtilityExceptionBase
    {
        public DeviceCommunicationSettingsNotDefinedException(string message) : base(message)
        {

        }
    }
}
