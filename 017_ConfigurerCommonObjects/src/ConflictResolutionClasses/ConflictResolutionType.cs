/*
 * Lists the ways a device conflict can be resolved: flash the device, replace it, or add it to the
 * project.
 */
namespace Configurer.CommonObjects.ConflictResolutionClasses
{
    public enum ConflictResolutionType
    {
        FlashingDevice,
        ReplaceDeviceInProject,
        AddDeviceToProject
    }
}
