/*
 * Downloads HART firmware packages through FirmwareAutoDownloader on a worker thread and records
 * the outcome on the matching firmware rows. Each successful package is removed from the parent's
 * pending install and download collections. Then the file-configuration and offline communications
 * are refreshed. No package files are looked up and no device is given a package here.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using CommonFileConfigurationCommunication.Services.Firmware;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Firmware;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using NuGet;
using FenleLix.Brand;
using FenleLix.Localization.Properties;
using FenleLix.FirmwareAutoUpdateModels;
using FirmwareAutoDownloader = CommonFileConfigurationCommunication.Services.Firmware.FirmwareAutoDownloader;
using Resources = FenleLix.Localization.Properties.Resources;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels.Downloaders
{
    /// <summary>
    /// Загрузчик зависимых пакетов.
    /// </summary>
    [POCOViewModel]
    public class HartPackagesDownloader 
    {
        private MainWindowViewModel ParentViewModel { get; }

        /// <summary>
        /// Protected so instances come from Create, which lets DevExpress ViewModelSource build the
        /// POCO proxy.
        /// </summary>
        protected HartPackagesDownloader(MainWindowViewModel parentViewModel) 
            : base() => ParentViewModel = parentViewModel;

        public static HartPackagesDownloader Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(()=> new HartPackagesDownloader(parentViewModel));
        }

        /// <summary>
        /// Stops with Error at the first Error result, and rows handled before it stay updated.
        /// Otherwise it returns Success, even when some rows were marked not installed.
        /// </summary>
        public async Task<DownloadResult> DownloadPackages(ObservableCollection<AutoUpdateFirmwareInfo> firmwares,
            IReadOnlyList<IPackage> selectedPackages)
        {
            FirmwareAutoDownloader firmwareAutoUpdater = new FirmwareAutoDownloader();
            // All downloads finish on the thread pool before any result, keyed by package Id, is
            // applied to the rows.
            var packagesDownloadResults = await Task.Run(() => firmwareAutoUpdater.DownloadHartPackages(selectedPackages));

            foreach (var packageResult in packagesDownloadResults)
            {
                if (packageResult.Value == DownloadResult.Error)
                    return packageResult.Value;

                foreach (var firmware in firmwares)
                {
                    if (packageResult.Key == firmware.Package.Id)
                    {
                        firmware.IsInstalled = packageResult.Value == DownloadResult.Success;
                        firmware.IsNotInstalled = packageResult.Value != DownloadResult.Success;

                        if (firmware.IsInstalled)
                        {
                            ParentViewModel.FirmwareDownloader.NewPackagesToInstall.Remove(firmware.Package);
                            ParentViewModel.PackagesToDownload.Remove(firmware.Package);
                            // Called once per installed row, so three successful packages mean
                            // three refreshes.
                            RefreshConfiguration();
                        }
                    }
                }
            }
            return DownloadResult.Success;
        }

        /// <summary>
        /// Refreshes at most two communications: first the one whose ProtocolName is the
        /// file-configuration protocol, then the first one implementing IOfflineCommunication. A
        /// missing one is skipped, and one that matches both is refreshed twice.
        /// </summary>
        private void RefreshConfiguration()
        {
            var configuration = ParentViewModel.Model.Communications.FirstOrDefault(communication=> 
                communication.ProtocolName == FenleLix.Brand.Properties.Resources.FileConfigurationProtocolName);

            configuration?.RefreshConfigurations(ParentViewModel.Model.Communications);

            configuration = ParentViewModel.Model.Communications.FirstOrDefault(communication => 
                communication is IOfflineCommunication);

            configuration?.RefreshConfigurations(ParentViewModel.Model.Communications);
        }
    }
}
