/*
 * Reads the archive from each device passed to the constructor and saves every result as a CSV
 * file in a folder the user picks. ReadArchive asks for the folder first. It then reads the
 * devices one after another, marking each busy while its read runs, and sorts failures into
 * general, timeout and offline lists while sending online, offline and conflict status messages
 * through the default Messenger. NotificationOfFailedDevices reports each non-empty list, the
 * archives are written, and a success notification lists the saved sources; SuccessSaveClick opens
 * the folder if the user activates that notification.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.Common.Tools.Extensions;
using Configurer.CommonObjects.Exceptions;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using FenleLix.Messages;
using Resources = FenleLix.Localization.Properties.Resources;
using BrandProperties = FenleLix.Brand.Properties.Resources;
#endregion

namespace FenleLix.ViewModels.ArchiveViewModels
{
    [POCOViewModel]
    public class ArchiveViewModel:ISupportParentViewModel
    {
        /// <summary>
        /// Enumerated afresh on each ReadArchive call, and the device order here is the order of
        /// reads.
        /// </summary>
        private readonly IEnumerable<DeviceViewModel> _devicesWithService;

        public string FolderDialogDescription => "Archive";

        #region Services
        public object ParentViewModel { get; set; }

        public IServiceContainer ServiceContainer => _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));
        private IServiceContainer _serviceContainer;

        /// <summary>
        /// Returns null in this class, yet ReadArchive and the helpers call it directly, so a
        /// subclass such as a DevExpress POCO proxy must supply the service; the same holds for
        /// FolderService.
        /// </summary>
        public virtual INotificationService NotificationService => null;

        public virtual IFolderBrowserDialogService FolderService => null;
        #endregion

        public async Task ReadArchive()
        {
            // A cancelled dialog ends the call before any device is marked busy or read.
            if (!FolderService.ShowDialog())
            {
                return;
            }

            var result = new List<Configurer.CommonObjects.ArchiveClasses.Archive>();
            var failed = new List<String>();
            var failedOffline = new List<String>();
            var failedTimeout = new List<String>();
            foreach (var deviceWithService in _devicesWithService)
            {
                try
                {
                    deviceWithService.IsBusy = true;
                    // The name-plus-info label built here identifies the device in every failure
                    // list below.
                    var archiveTask = deviceWithService.Device.DeviceCommunication.GetService<Configurer.CommonObjects.Services.IArchiveService>()
                        .ReadArchive(deviceWithService.Name + " " + deviceWithService.AdditionalInfo);

                    // Awaited before the next device starts, so reads never overlap and one slow
                    // device delays the rest.
                    var archive = await archiveTask;

                    result.Add(archive);

                    // A successful read shows the device answers, so a device marked offline is
                    // reported online again.
                    if (!deviceWithService.Device.IsDeviceOnline)
                    {
                        Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(deviceWithService.Device.DeviceCommunication.Address, true));
                    }
                }
                catch (TimeoutException)
                {                    
                    failedTimeout.Add(deviceWithService.Name + " " + deviceWithService.AdditionalInfo);
                }
                catch (DeviceOfflineException ex)
                {
                    failedOffline.Add(deviceWithService.Name + " " + deviceWithService.AdditionalInfo);
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(ex.DeviceAddress, false));
                    if (ex.InnerException != null)
                    {
                        JalmenexLogging.LogErrorMessage(typeof(ArchiveViewModel), "ReadArchive", deviceWithService.Name + " " + deviceWithService.AdditionalInfo, ex.InnerException.Message);
                    }
                }
                catch (DeviceConflictException ex)
                {
                    // When IsMxDevice is set, the conflict is treated as offline. Otherwise the
                    // device answered, so it counts as a general failure, a conflict message is
                    // sent, and an offline flag is cleared.
                    if (ex.IsMxDevice)
                    {
                        failedOffline.Add(deviceWithService.Name + " " + deviceWithService.AdditionalInfo);
                        Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(ex.DeviceAddress, false));
                    }
                    else
                    {
                        failed.Add(deviceWithService.Name + " " + deviceWithService.AdditionalInfo);
                        Messenger.Default.Send(new DeviceConflictStatusChangeMessage(ex.DeviceAddress, ex.DeviceId));
                        if (!deviceWithService.Device.IsDeviceOnline)
                        {
                            Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(deviceWithService.Device.DeviceCommunication.Address, true));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any other exception counts as a general failure and is logged in full.
                    failed.Add(deviceWithService.Name + " " + deviceWithService.AdditionalInfo);
                    JalmenexLogging.LogErrorException(typeof(ArchiveViewModel), "ReadArchive", deviceWithService.Name + " " + deviceWithService.AdditionalInfo, ex);
                }
                finally
                {
                    // Runs on every path, so the busy flag is cleared even after a failure.
                    deviceWithService.IsBusy = false;
                }
            }

            NotificationOfFailedDevices(failed, failedTimeout, failedOffline);
            var saveList = new List<string>();
            foreach (var archive in result)
            {
                try
                {
                    var invalidChars = Path.GetInvalidPathChars().ToList();
                    invalidChars.AddRange(Path.GetInvalidFileNameChars());
                    // Only the name stem is cleaned. The stem is the Source, "_" and the current
                    // time in the sortable "s" format, whose colons are among the invalid
                    // file-name characters on Windows; every invalid path or file-name character
                    // is handed to ReplaceAll with a space. The folder path is joined afterwards
                    // unchanged, and ".csv" is appended last.
                    File.WriteAllBytes(
                        Path.Combine(FolderService.ResultPath, $"{archive.Source}_{DateTime.Now:s}".ReplaceAll(invalidChars.ToArray(), " ")) + ".csv",
                        archive.SerializeArchive());

                    saveList.Add(archive.Source);
                }
                catch (Exception)
                {
                    // A failed write shows an error notification and moves on, so one bad file
                    // does not stop the remaining archives.
                    NotificationService
                        .CreateCustomNotification(new NotificationViewModel(Resources.ArchiveErrorTitle, string.Format(Resources.NotificationFileSaveError, BrandProperties.AppTitleMessage), false)).ShowAsync();
                }
            }

            if(!saveList.Any())
                return;

            var sb = new StringBuilder();
            foreach (var str in saveList)
            {
                sb.AppendLine(str);
            }

            // Lists each saved source on its own line. The continuation runs once the notification
            // closes with a result.
            NotificationService
                .CreateCustomNotification(new NotificationViewModel(Resources.ArchiveSavedTitle, $"{Resources.ArchiveSavedTxt}\n{sb}", true))
                .ShowAsync().ContinueWith(SuccessSaveClick);
        }

        private void SuccessSaveClick(Task<NotificationResult> notificationTask)
        {
            try
            {
                // A faulted or unfinished task is ignored, so Result is read only on a completed
                // task.
                if (!notificationTask.IsCompleted || notificationTask.IsFaulted)
                    return;

                var result = notificationTask.Result;

                switch (result)
                {
                    case NotificationResult.UserCanceled:
                    case NotificationResult.TimedOut:
                    case NotificationResult.ApplicationHidden:
                    case NotificationResult.Dropped:
                        return;
                    // Only activating the notification opens the save folder; every other result
                    // just returns.
                    case NotificationResult.Activated:
                        Process.Start(FolderService.ResultPath);
                        break;

                    default:
                        return;
                }
            }
            catch (Exception e)
            {
                // Errors, such as a failure to start the process, are logged with the folder path
                // rather than escaping the continuation.
                JalmenexLogging.LogErrorException(typeof(ArchiveViewModel), "SuccessSaveClick",
                    FolderService?.ResultPath, e);
            }
        }

        public ArchiveViewModel(IEnumerable<DeviceViewModel> devicesWithService, object parentVm)
        {
            _devicesWithService = devicesWithService;

            ParentViewModel = parentVm;
        }

        /// <summary>
        /// Each non-empty list produces its own error notification, so up to three can appear in
        /// one run, with device names listed one per line.
        /// </summary>
        private void NotificationOfFailedDevices(List<string> failed, List<string> failedTimeout, List<string> failedOffline)
        {
            if (failed.Any())
            {
                StringBuilder failedTxt = new StringBuilder();
                foreach (var deviceName in failed)
                {
                    failedTxt.AppendLine(deviceName);
                }

                // The general message takes the operation name, the device list and two brand
                // strings as its format arguments.
                string message = string.Format(Resources.NotificationDevicesExceptionMessage, Resources.ArchiveOperation, failedTxt, BrandProperties.AppTitleMessage, BrandProperties.AppTitleMessageLowecase);

                NotificationService
                    .CreateCustomNotification(new NotificationViewModel(Resources.ArchiveErrorTitle, $"{message}", false))
                    .ShowAsync();
            }
            if (failedTimeout.Any())
            {
                var timeoutTxt = new StringBuilder();
                foreach (var deviceName in failedTimeout)
                {
                    timeoutTxt.AppendLine(deviceName);
                }

                NotificationService
                    .CreateCustomNotification(new NotificationViewModel(Resources.ArchiveErrorTitle, $"{Resources.NotificationDeviceTimeoutMessage}\n{Resources.DeviceListColon}\n{timeoutTxt}", false))
                    .ShowAsync();
            }
            if (failedOffline.Any())
            {
                var offlineTxt = new StringBuilder();
                foreach (var deviceName in failedOffline)
                {
                    offlineTxt.AppendLine(deviceName);
                }

                NotificationService
                    .CreateCustomNotification(new NotificationViewModel(Resources.ArchiveErrorTitle, $"{Resources.NotificationOffline}\n{Resources.DeviceListColon}\n{offlineTxt}", false))
                    .ShowAsync();
            }

        }
    }
}
