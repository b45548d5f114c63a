/*
 * Checks for new firmware and shows a notification that opens the firmware download dialog.
 * CheckForUpdates asks the main window's FirmwareDownloader whether the feed has new packages and,
 * if so, lists them in a notification. ShowNotification instead lists devices given by the caller.
 * When the user activates either notification, its continuation hands the lists to
 * FirmwareDownloader.SetData and shows the dialog with FirmwareDownloader as its view model.
 */
namespace FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels
{
    using DevExpress.Mvvm;
    using DevExpress.Mvvm.DataAnnotations;
    using DevExpress.Mvvm.POCO;
    using NuGet;
    using Configurer.CommonObjects.CommunicationClasses;
    using Configurer.CommonObjects.Interfaces;
    using FenleLix.Localization.Properties;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;

    [POCOViewModel]
    public class FirmwareUpdatesCheckerViewModel
    {
        private List<IPackage> _packagesToInstall = new List<IPackage>();
        private List<DeviceViewModel> _devicesToUpdate = new List<DeviceViewModel>();

        private MainWindowViewModel ParentViewModel { get; }
        /// <summary>
        /// Looked up by key from the main window's service container each time the property is
        /// read.
        /// </summary>
        public IDialogService FirmwareDownloadDialogService
        {
            get
            {
                return ParentViewModel.ServiceContainer.GetService<IDialogService>("FirmwareDownloadDialogService");
            }
        }

        protected FirmwareUpdatesCheckerViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
        }

        public static FirmwareUpdatesCheckerViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new FirmwareUpdatesCheckerViewModel(parentViewModel));
        }

        /// <summary>
        /// Does nothing when the project-devices-only setting is on. IsNewFirmwareAvailable starts
        /// on the thread pool, and the notification appears only if the downloader found at least
        /// one new package.
        /// </summary>
        public async Task CheckForUpdates()
        {
            if (!Properties.Settings.Default.IsNeedToShowProjectDevicesOnly)
            {//Если показ только проекта выключен
                var isUpdateAvailable = await Task.Run(ParentViewModel.FirmwareDownloader.IsNewFirmwareAvailable);
                if (isUpdateAvailable)
                {
                    ShowNotificationOnLoad();
                }
            }

        }

        /// <summary>
        /// Copies the lists first, so later changes by the caller do not alter what OnContinueWith
        /// passes to SetData.
        /// </summary>
        public void ShowNotification(List<DeviceViewModel> devicesToUpdate, List<IPackage> packagesToUpdate)
        {
            CloneLists(devicesToUpdate, packagesToUpdate);
            ShowNotification();
        }

        private void CloneLists(List<DeviceViewModel> devicesToUpdate, List<IPackage> packagesToUpdate)
        {
            var clonedDevicesToUpdate = new DeviceViewModel[devicesToUpdate.Count];
            devicesToUpdate.CopyTo(clonedDevicesToUpdate);
            _devicesToUpdate = clonedDevicesToUpdate.ToList();

            var clonedPackagesToUpdate = new IPackage[packagesToUpdate.Count];
            packagesToUpdate.CopyTo(clonedPackagesToUpdate);
            _packagesToInstall = clonedPackagesToUpdate.ToList();
        }

        private void ShowNotificationOnLoad()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(Resources.FirmwareAutoUpdate_NewDeviceText);
            
            // Reads the downloader's live list, so it lists whatever that list held when
            // IsNewFirmwareAvailable finished.
            foreach (var package in ParentViewModel.FirmwareDownloader.NewPackagesToInstall)
            {
                // For packages tagged with the Jalmenex tag, the name shown is a localized resource
                // looked up by "GroupName" plus the title. GetString returns null when no such key
                // exists, so the line shows just "- ".
                string packageName = package.Tags.Contains(Resources.Jalmenex) ?
                    Resources.ResourceManager.GetString(Path.GetFileName("GroupName" + Path.GetFileName(package.Title))) : package.Id;
                stringBuilder.AppendLine("- " + packageName);
            }

            // The continuation runs when the task from ShowAsync completes and receives that
            // finished task; OnLoadOnContinueWith acts only on an Activated result.
            ParentViewModel.NotificationService.CreateCustomNotification(new NotificationViewModel
            (
                Resources.FirmwareAutoUpdate_NewDeviceTitle, stringBuilder.ToString(), true
            )).ShowAsync().ContinueWith(OnLoadOnContinueWith);
        }

        /// <summary>
        /// Lists devices by name only; the copied packages are not shown here but still go to
        /// SetData on activation.
        /// </summary>
        private void ShowNotification()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(Resources.FirmwareAutoUpdate_NewDeviceText);
            foreach (var device in _devicesToUpdate)
            {
                string deviceName = device.Name;
                stringBuilder.AppendLine("- " + deviceName);
            }

            ParentViewModel.NotificationService.CreateCustomNotification(new NotificationViewModel
            (
                Resources.FirmwareAutoUpdate_NewDeviceTitle, stringBuilder.ToString(), true
            )).ShowAsync().ContinueWith(OnContinueWith);
        }

        /// <summary>
        /// Reading result.Result does not block, because the continuation runs after the task
        /// completes. SetData runs before the dialog so the dialog opens on the loading content.
        /// The dialog is shown through DispatcherService.BeginInvoke because the continuation is
        /// not bound to the UI thread.
        /// </summary>
        private async Task OnLoadOnContinueWith(Task<NotificationResult> result)
        {
            if (result.Result == DevExpress.Mvvm.NotificationResult.Activated)
            {
                // A copy of NewPackagesToInstall is passed as the packages list, so
                // ShowFirmwareToUpdate clearing that list when it recomputes does not affect it.
                ParentViewModel.FirmwareDownloader.SetData(new List<DeviceViewModel>(), new List<IPackage>(ParentViewModel.FirmwareDownloader.NewPackagesToInstall));
                ParentViewModel.DispatcherService.BeginInvoke(() =>
                {
                    FirmwareDownloadDialogService.ShowDialog(new List<UICommand>(), Resources.FirmwareDownloadingTitle, ParentViewModel.FirmwareDownloader);
                });
            }
        }

        /// <summary>
        /// Passes the cloned lists by reference; SetData stores them, and ShowFirmwareToUpdate
        /// copies them again before it uses them.
        /// </summary>
        private async Task OnContinueWith(Task<NotificationResult> result)
        {
            if (result.Result == DevExpress.Mvvm.NotificationResult.Activated)
            {
                ParentViewModel.FirmwareDownloader.SetData(_devicesToUpdate, _packagesToInstall);
                ParentViewModel.DispatcherService.BeginInvoke(() =>
                {
                    FirmwareDownloadDialogService.ShowDialog(new List<UICommand>(), Resources.FirmwareDownloadingTitle, ParentViewModel.FirmwareDownloader);
                });
            }
        }
    }
}
