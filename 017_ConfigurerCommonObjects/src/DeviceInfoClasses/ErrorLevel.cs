/*
 * Lists the severity levels attached to device information, from Critical down to Free.
 */
namespace Configurer.CommonObjects.DeviceInfoClasses
{
    public enum ErrorLevel
    {
        Critical,
        AuthenticationRequired,
        Waring,
        NoError,
        Reboot,
        Free
    }
}
