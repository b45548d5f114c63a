/*
 * Names two firmware update modes, MainMenuItem and ConflictResolution, as plain enum values.
 */
namespace FenleLix.Tools 
{
    public enum UpdateFirmwareMode
    {
        MainMenuItem,
        ConflictResolution
    }
}
