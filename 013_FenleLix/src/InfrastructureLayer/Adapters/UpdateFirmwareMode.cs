/*
 * Distinguishes a firmware update opened from the main menu from one opened for conflict
 * resolution.
 */
namespace FenleLix.InfrastructureLayer.Adapters
{
    public enum UpdateFirmwareMode
    {
        MainMenuItem,
        ConflictResolution
    }
}
