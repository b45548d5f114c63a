/*
 * Downloads auto-detection firmware packages through FirmwareAutoDownloader on a worker thread,
 * then applies each result to the parent main-window view model. For each successful package it
 * finds the downloaded folder under the configured auto-detection files path and picks a firmware
 * file and a .nupkg file from it. It passes them as a LocalPackage to every device waiting for
 * that package. It then drops the package from the parent's pending download and install
 * collections and refreshes the Mx protocol communications. DownloadPackages handles a batch shown
 * as firmware rows, and DownloadPackage handles one package without rows.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommonMxCommunication.Services;
using CommonFileConfigurationCommunication.Services.Firmware;
using Configurer.CommonObjects.Firmware;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using NuGet;
using LocalPackage = Configurer.CommonObjects.Firmware.LocalPackage;
using Configuration = Jalmenex.Configuration;
using FenleLix.FirmwareAutoUpdateModels;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels.Downloaders
{
    /// <summary>
    /// Загрузчик зависимых пакетов.
    /// </summary>
    [POCOViewModel]
    public class AutoDetectionPackagesDownloader 
    {
        /// <summary>
        /// The three extensions are tested, with a leading dot, as substrings of full file paths:
        /// fw and exe mark the file to flash, and nupkg marks the package file.
        /// </summary>
        private const string BuildInFirmwareFileExtension = "fw";
        private const string FirmwareProgramFileExtension = "exe";
        private const string NugetPackageFileExtension = "nupkg";

        /// <summary>
        /// Supplies the device list, the pending download and install collections and the
        /// communications that each successful download updates.
        /// </summary>
        private MainWindowViewModel ParentViewModel { get; }

        /// <summary>
        /// Protected so instances come from Create, where DevExpress ViewModelSource builds the
        /// POCO view model proxy.
        /// </summary>
        protected AutoDetectionPackagesDownloader(MainWindowViewModel parentViewModel) 
            : base() => ParentViewModel = parentViewModel;

        public static AutoDetectionPackagesDownloader Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(()=> new AutoDetectionPackagesDownloader(parentViewModel));
        }

        /// <summary>
        /// Returns Error at the first Error result. Results met before it have already been applied
        /// to rows and devices, and later ones are not. Any other result marks matching rows
        /// installed (Success) or not installed, and the method ends with Success.
        /// </summary>
        public async Task<DownloadResult> DownloadPackages(ObservableCollection<AutoUpdateFirmwareInfo> firmwares,
            IReadOnlyList<IPackage> selectedPackages)
        {
            FirmwareAutoDownloader firmwareAutoUpdater = new FirmwareAutoDownloader();
            // All downloads finish on the thread pool before any UI state is touched. Each result
            // pairs a package Id (Key) with its DownloadResult (Value).
            var packagesDownloadResults = await Task.Run(()=> firmwareAutoUpdater.DownloadAutoDetectionPackages(selectedPackages));

            foreach (var packageResult in packagesDownloadResults)
            {
                if (packageResult.Value == DownloadResult.Error)
                    return packageResult.Value;

                foreach (var firmware in firmwares)
                {
                    // Rows are matched by package Id, so a result with no matching row changes
                    // nothing.
                    if (packageResult.Key == firmware.Package.Id)
                    {
                        firmware.IsInstalled = packageResult.Value == DownloadResult.Success;
                        firmware.IsNotInstalled = packageResult.Value != DownloadResult.Success;

                        if (firmware.IsInstalled)
                        {
                            // Downloaded packages sit in root\Title\Id\Id.Version, so Title T, Id
                            // A and Version 1.2 give root\T\A\A.1.2. If that folder does not
                            // exist, Directory.EnumerateFiles throws and the exception leaves this
                            // method.
                            var packagePath = Path.Combine(Configuration.Default.AutoDetectionFirmwareFilesPath,
                                    firmware.Package.Title, firmware.Package.Id,
                                    $"{firmware.Package.Id}.{firmware.Package.Version}");

                            // The first path containing .fw or .exe becomes the file to flash, or
                            // null if none matches.
                            string redistributablePackagePath =
                                Directory.EnumerateFiles(packagePath).FirstOrDefault(file =>
                                    file.Contains("." + BuildInFirmwareFileExtension) ||
                                    file.Contains("." + FirmwareProgramFileExtension));

                            // Holds the full path of the first .nupkg file in the folder, or null.
                            string redistributablePackageName =
                                Directory.EnumerateFiles(packagePath).FirstOrDefault(file =>
                                    file.Contains("." + NugetPackageFileExtension));

                            foreach (var device in ParentViewModel.DevicesWithoutGroup)
                            {
                                // Devices are picked by comparing their pending package Id with
                                // the firmware row's Name.
                                if (device.PackageToDownload != null && 
                                    device.PackageToDownload.Id == firmware.Name)
                                {
                                    // Clearing PackageToDownload and setting PackageToUpdate moves
                                    // the device from waiting for a download to ready for update,
                                    // and the device also leaves the parent's DevicesToDownload
                                    // collection.
                                    device.PackageToDownload = null;
                                    device.PackageToUpdate =
                                        new LocalPackage(redistributablePackageName) { PackagePath = redistributablePackagePath };
                                    device.IsNewFirmwareAvailable = true;
                                    ParentViewModel.DevicesToDownload.Remove(device);
                                }
                            }

                            // Both pending collections lose the package once its files have been
                            // located.
                            ParentViewModel.PackagesToDownload.Remove(firmware.Package);
                            ParentViewModel.FirmwareDownloader.NewPackagesToInstall.Remove(firmware.Package);

                            // Runs once per installed row, so two successful packages refresh the
                            // Mx communications twice.
                            RefreshConfiguration();
                        }
                    }
                }
            }

            return DownloadResult.Success;
        }

        /// <summary>
        /// Any result other than Success is returned at once. Matching devices are found by package
        /// Id, and DevicesToDownload and firmware rows are left untouched.
        /// </summary>
        public async Task<DownloadResult> DownloadPackage(IPackage package)
        {
            FirmwareAutoDownloader firmwareAutoUpdater = new FirmwareAutoDownloader();
            var packagesDownloadResults = await Task.Run(() => firmwareAutoUpdater.DownloadAutoDetectionPackages(new[] { package }));

            foreach (var packageResult in packagesDownloadResults)
            {
                if (packageResult.Value == DownloadResult.Success)
                {
                    var packagePath = Path.Combine(Configuration.Default.AutoDetectionFirmwareFilesPath,
                        package.Title, package.Id,
                        $"{package.Id}.{package.Version}");

                    // Takes the first built-in or program file found, as the batch method does.
                    string redistributablePackagePath =
                        Directory.EnumerateFiles(packagePath).FirstOrDefault(file =>
                            file.Contains("." + BuildInFirmwareFileExtension) ||
                            file.Contains("." + FirmwareProgramFileExtension));

                    // Full path of the first .nupkg file in the folder, or null.
                    string redistributablePackageName =
                        Directory.EnumerateFiles(packagePath).FirstOrDefault(file =>
                            file.Contains("." + NugetPackageFileExtension));

                    foreach (var device in ParentViewModel.DevicesWithoutGroup)
                    {
                        if (device.PackageToDownload != null && 
                            device.PackageToDownload.Id == package.Id)
                        {
                            device.PackageToDownload = null;
                            device.PackageToUpdate =
                                new LocalPackage(redistributablePackageName) { PackagePath = redistributablePackagePath };
                            device.IsNewFirmwareAvailable = true;
                        }
                    }

                    ParentViewModel.PackagesToDownload.Remove(package);
                    ParentViewModel.FirmwareDownloader.NewPackagesToInstall.Remove(package);

                    RefreshConfiguration();
                }
                else
                    return packageResult.Value;
            }

            return DownloadResult.Success;
        }

        /// <summary>
        /// Refreshes every communication whose Title equals the Mx protocol name and passes each
        /// one the whole communications list. With no match, nothing happens.
        /// </summary>
        private void RefreshConfiguration()
        {
            foreach (var configuration in from communication in ParentViewModel.Model.Communications
                where communication.Title == FenleLix.Brand.Properties.Resources.MxProtocolName
                select communication)
            {
                configuration.RefreshConfigurations(ParentViewModel.Model.Communications);
            }
        }
    }
}
