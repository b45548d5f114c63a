/*
 * A device service that runs zero adjustment through a device communication and returns a bool
 * result.
 */
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;

namespace Configurer.CommonObjects.Services
{
    public interface IZeroAdjustmentService : IDeviceService
    {
        Task<bool> SetZero(IDeviceCommunication deviceCommunication);
    }
}
