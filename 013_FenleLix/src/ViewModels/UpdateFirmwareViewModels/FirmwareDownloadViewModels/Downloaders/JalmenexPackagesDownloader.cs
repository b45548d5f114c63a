/*
 * Downloads Jalmenex firmware packages on a background thread, then applies each successful result
 * to the main window's state. For a downloaded package it builds the local firmware and
 * configuration folder paths and hands each waiting device a local package to update with. It then
 * removes the package from the pending lists, marks the project changed and refreshes the
 * configurations of matching communications. Both download methods share this flow; a non-success
 * result ends them early with that result.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Services.Firmware;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Firmware;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using NuGet;
using LocalPackage = Configurer.CommonObjects.Firmware.LocalPackage;
using FenleLix.FirmwareAutoUpdateModels;
using Configuration = Jalmenex.Configuration;


namespace FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels.Downloaders
{
    [POCOViewModel]
	public class JalmenexPackagesDownloader
	{
		private MainWindowViewModel ParentViewModel { get; }

	    protected JalmenexPackagesDownloader(MainWindowViewModel parentViewModel)  => ParentViewModel = parentViewModel;

	    public static JalmenexPackagesDownloader Create(MainWindowViewModel parentViewModel) =>
			ViewModelSource.Create(() => new JalmenexPackagesDownloader(parentViewModel));

		/// <summary>
		/// Results are keyed by package Id and matched to firmware entries by Id. An Error entry
		/// returns at once and leaves later results unapplied; this check runs inside the inner
		/// loop, so with an empty firmware collection it never fires and Success is returned.
		/// </summary>
		public async Task<DownloadResult> DownloadPackages(ObservableCollection<AutoUpdateFirmwareInfo> firmwares, IReadOnlyList<IPackage> selectedPackages)
		{
			var firmwareAutoUpdater = new FirmwareAutoDownloader();
			// The download runs on a thread-pool thread; the updates after the await act on the
			// main window's collections and devices.
			var results = await Task.Run(() => firmwareAutoUpdater.DownloadJalmenexPackages(selectedPackages));
			foreach (KeyValuePair<string, DownloadResult> downloadResult in results)
			{
				foreach (AutoUpdateFirmwareInfo firmware in firmwares)
				{
					if (downloadResult.Value == DownloadResult.Error)
						return downloadResult.Value;

					if (downloadResult.Key != firmware.Package.Id)
						continue;

					// Any value other than Success, not only Error, marks the firmware as not
					// installed and skips the path and device work.
					firmware.IsInstalled = downloadResult.Value == DownloadResult.Success;
					firmware.IsNotInstalled = downloadResult.Value != DownloadResult.Success;
					if (firmware.IsInstalled)
					{
						// Example: Title "T", Id "P", Version "1.2" gives root\T\P.1.2, with the
						// same layout under the configuration root.
						var firmwareFilParentPath = Path.Combine(new[] { Configuration.Default.JalmenexFirmwareFilesPath, firmware.Package.Title, $"{firmware.Package.Id}.{firmware.Package.Version}" });
						var firmwareConfigParentPath = Path.Combine(new[] { Configuration.Default.JalmenexDevicesConfigurationPath, firmware.Package.Title, $"{firmware.Package.Id}.{firmware.Package.Version}" });

						foreach (var deviceViewModel in ParentViewModel.DevicesWithoutGroup)
						{
							if (deviceViewModel.PackageToDownload != null && deviceViewModel.PackageToDownload.Id == firmware.Package.Id)
							{
								// The firmware file is the first one whose name contains the
								// device's modification. If no file matches, the path is null, and
								// the device still receives a package.
								string firmwarePath = Directory.EnumerateFiles(firmwareFilParentPath).FirstOrDefault(file => file.Contains(GeDeviceModification(deviceViewModel.Name)));
								var configPath = Directory.EnumerateFiles(firmwareConfigParentPath).FirstOrDefault(file => file.Contains(".nupkg"));

								// The device moves from waiting for a download to having a local
								// package to update, and is flagged as having new firmware.
								deviceViewModel.PackageToDownload = null;
								deviceViewModel.PackageToUpdate = new LocalPackage(configPath) { PackagePath = firmwarePath };
								deviceViewModel.IsNewFirmwareAvailable = true;
							}
						}

						// The pending lists and the project change time are updated only after
						// every device for this package has been handled.
						ParentViewModel.PackagesToDownload.Remove(firmware.Package);
						ParentViewModel.FirmwareDownloader.NewPackagesToInstall.Remove(firmware.Package);
						ParentViewModel.Model.Project.RefreshLastChangesTime();
						RefreshConfiguration();
					}
				}
			}

			return DownloadResult.Success;
		}

		

        /// <summary>
        /// Downloads one package. It follows the same flow as DownloadPackages, but returns the
        /// first non-success result as it stands and also drops updated devices from
        /// DevicesToDownload.
        /// </summary>
        public async Task<DownloadResult> DownloadPackage(IPackage package)
        {
            var firmwareAutoUpdater = new FirmwareAutoDownloader();

            var results = await Task.Run(() => firmwareAutoUpdater.DownloadJalmenexPackages(new List<IPackage> { package }));

            foreach (KeyValuePair<string, DownloadResult> downloadResult in results)
            {
                if (downloadResult.Value == DownloadResult.Success)
                {
                    var firmwareFilParentPath = Path.Combine(new[] { Configuration.Default.JalmenexFirmwareFilesPath, package.Title, $"{package.Id}.{package.Version}" });
                    var firmwareConfigParentPath = Path.Combine(new[] { Configuration.Default.JalmenexDevicesConfigurationPath, package.Title, $"{package.Id}.{package.Version}" });

                    foreach (var deviceViewModel in ParentViewModel.DevicesWithoutGroup)
                    {
                        if (deviceViewModel.PackageToDownload != null && deviceViewModel.PackageToDownload.Id == package.Id)
                        {
							string firmwarePath = Directory.EnumerateFiles(firmwareFilParentPath).FirstOrDefault(file => file.Contains(GeDeviceModification(deviceViewModel.Name)));
							var configPath = Directory.EnumerateFiles(firmwareConfigParentPath).FirstOrDefault(file => file.Contains(".nupkg"));

                            deviceViewModel.PackageToDownload = null;
                            deviceViewModel.PackageToUpdate = new LocalPackage(configPath) { PackagePath = firmwarePath };
                            deviceViewModel.IsNewFirmwareAvailable = true;

                            ParentViewModel.DevicesToDownload.Remove(deviceViewModel);
                        }
                    }

                    ParentViewModel.PackagesToDownload.Remove(package);
                    ParentViewModel.FirmwareDownloader.NewPackagesToInstall.Remove(package);
                    ParentViewModel.Model.Project.RefreshLastChangesTime();
                    RefreshConfiguration();
                }
                else
                {
                    // Devices and pending lists are left untouched when the download did not
                    // succeed.
                    return downloadResult.Value;
                }
            }

            return DownloadResult.Success;
        }

		/// <summary>
		/// Takes the first space-separated word and returns its part after the last hyphen, e.g.
		/// "AB-12 Unit" gives "12". A word without a hyphen is returned whole.
		/// </summary>
		private static string GeDeviceModification(string fullDeviceName)
		{
			var firstWord = fullDeviceName.Split(' ').FirstOrDefault();
			if (firstWord == null) return null;
			return firstWord.Split('-').Last();
		}

		/// <summary>
		/// Asks the first communication whose protocol name matches the file-configuration protocol
		/// name (culture-aware, case-insensitive), and the first offline communication, to refresh
		/// their configurations against the full communication list. Either is skipped when not
		/// found.
		/// </summary>
		private void RefreshConfiguration()
        {
            ParentViewModel.Model.Communications.FirstOrDefault(communication => string.Equals(communication.ProtocolName, FenleLix.Brand.Properties.Resources.FileConfigurationProtocolName, 
                    System.StringComparison.CurrentCultureIgnoreCase))?.RefreshConfigurations(ParentViewModel.Model.Communications);
            ParentViewModel.Model.Communications.FirstOrDefault(communication => communication is IOfflineCommunication)?.RefreshConfigurations(ParentViewModel.Model.Communications);
        }
    }
}
