/*
 * Lists the possible results of a device online check: offline, online, protected, or one of
 * several mismatch cases.
 */
namespace Configurer.CommonObjects.CommunicationClasses
{
    public enum DeviceOnlineStatus
    {
        Offline,
        Online,
        OnlineProtected,
        OnlineTreeMismatch,
        OnlineVersionMismatch,
        OnlineTreeMismatchMx,
        DifferentSerialNumber
    }
}
