/*
 * A device service that finds firmware NuGet packages, either by device name and version or for a
 * given device. It also reads a device's info data.
 */
using System;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.ProjectClasses;
using NuGet;

namespace Configurer.CommonObjects.Services.FirmwareServices
{
    public interface IFirmwareAutoUpdateService : IDeviceService
    {
        Task<IPackage> GetPackageToDownload(string deviceName, string version);

        Task<IPackage> GetPackageToUpdate(Device device);

        Task<DeviceInfoData> GetDeviceInfo(Device device);
    }
}
