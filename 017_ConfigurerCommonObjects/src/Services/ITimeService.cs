/*
 * A device service that reads and sets device time and says whether time zones can be
 * synchronized.
 */
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;

namespace Configurer.CommonObjects.Services
{
    public interface ITimeService : IDeviceService
    {
        bool CanSyncTimeZone { get; }
        Task<DeviceTimeInfo> GetTimeInfo();

        Task SetTime(DeviceTimeInfo deviceTimeInfo);
    }
}
