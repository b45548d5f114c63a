/*
 * Triggers a reboot and returns a bool result.
 */
namespace Configurer.CommonObjects.Interfaces
{
    public interface IRebootingManager
    {
        bool Reboot();
    }
}
