/*
 * A device service for firmware updates. It provides the messages shown before and after an
 * update, extra commands, and settings for file-based and content-based updates.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Services.FirmwareServices;

namespace Configurer.CommonObjects.Services
{
    public interface IFirmwareUpdateService : IDeviceService
    {
        string UpdateInfoMessage { get; }

        string UpdateFinalMessage { get; set; }

        IEnumerable<AdditionalUpdateServiceCommand> AdditionalCommands { get; }

        IFirmwareFileUpdate FileFirmwareUpdate { get; }

        IFirmwareContentUpdate ContentFirmwareUpdate { get; }

        bool IsUpdateProgressReportable { get; }

        Task<bool> UpdateFirmware(System.IProgress<int> progress = null);
        /// <summary>
        /// An overload that picks FromFile, BySelection or ToHighestVersion. Progress is optional,
        /// and IsUpdateProgressReportable tells callers whether to expect progress reports.
        /// </summary>
        Task<bool> UpdateFirmware(Firmware.UpdateType updateType, System.IProgress<int> progress = null);
    }
}
