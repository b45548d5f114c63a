/*
 * A device service that reboots the device reached through the given communication.
 */
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;

namespace Configurer.CommonObjects.Services
{
    public interface IRebootService: IDeviceService
    {
        Task Reboot(IDeviceCommunication deviceCommunication);
    }
}
