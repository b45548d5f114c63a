/*
 * Downloads Modbus firmware packages through FirmwareAutoDownloader off the UI thread, then marks
 * each matching firmware row installed or not installed. A successful package leaves the parent's
 * pending install and download collections. It also triggers a refresh of the file-configuration
 * and offline communications, each of which receives the full communications list. Package files
 * are not inspected and devices are not changed here.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Services.Firmware;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Firmware;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using NuGet;
using FenleLix.Localization.Properties;
using FenleLix.FirmwareAutoUpdateModels;
using FirmwareAutoDownloader = CommonFileConfigurationCommunication.Services.Firmware.FirmwareAutoDownloader;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels.Downloaders
{
    /// <summary>
    /// Загрузчик зависимых пакетов.
    /// </summary>
    [POCOViewModel]
    public class ModbusPackagesDownloader 
    {
        private MainWindowViewModel ParentViewModel { get; }

        /// <summary>
        /// Protected so that Create, through DevExpress ViewModelSource, is the way to build
        /// instances.
        /// </summary>
        protected ModbusPackagesDownloader(MainWindowViewModel parentViewModel) 
            : base() => ParentViewModel = parentViewModel;

        public static ModbusPackagesDownloader Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(()=> new ModbusPackagesDownloader(parentViewModel));
        }

        /// <summary>
        /// An Error result ends the loop and is returned, and rows already processed keep their new
        /// state. Any other outcome leads to Success.
        /// </summary>
        public async Task<DownloadResult> DownloadPackages(ObservableCollection<AutoUpdateFirmwareInfo> firmwares,
            IReadOnlyList<IPackage> selectedPackages)
        {
            FirmwareAutoDownloader firmwareAutoUpdater = new FirmwareAutoDownloader();
            // The download runs on the thread pool and yields package Id to DownloadResult pairs
            // only after it completes.
            var packagesDownloadResults = await Task.Run(() => firmwareAutoUpdater.DownloadModbusPackages(selectedPackages));

            foreach (var packageResult in packagesDownloadResults)
            {
                if (packageResult.Value == DownloadResult.Error)
                    return packageResult.Value;

                foreach (var firmware in firmwares)
                {
                    // A result whose Id matches no row is ignored, and every row sharing that Id
                    // gets the same installed flags.
                    if (packageResult.Key == firmware.Package.Id)
                    {
                        firmware.IsInstalled = packageResult.Value == DownloadResult.Success;
                        firmware.IsNotInstalled = packageResult.Value != DownloadResult.Success;

                        if (firmware.IsInstalled)
                        {
                            ParentViewModel.FirmwareDownloader.NewPackagesToInstall.Remove(firmware.Package);
                            ParentViewModel.PackagesToDownload.Remove(firmware.Package);
                            // Repeats for every installed row, so the communications are refreshed
                            // once per successful package.
                            RefreshConfiguration();
                        }
                    }
                }
            }
            return DownloadResult.Success;
        }

        /// <summary>
        /// Picks the first communication with the file-configuration ProtocolName and then the
        /// first IOfflineCommunication, refreshing each one found. If one object is both, it is
        /// refreshed twice.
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
