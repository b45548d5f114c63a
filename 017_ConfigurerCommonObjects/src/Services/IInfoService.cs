/*
 * A device service that reads a device's info asynchronously.
 */
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;

namespace Configurer.CommonObjects.Services
{
    public interface IInfoService : IDeviceService
    {
        Task<DeviceInfo> GetDeviceInfo();
    }
}
