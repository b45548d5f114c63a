/*
 * Finds which firmware packages on a package feed are new for the device configurations of the
 * main window's model, and picks the content shown in the firmware download dialog. SetData or
 * IsNewFirmwareAvailable first fetches the package repository. ShowFirmwareToUpdate then copies
 * the device and package lists given to SetData and reruns the feed checks for four protocol tags
 * one after another. It removes new packages whose Id is already among the packages to install and
 * sets FirmwareDownloaderContentControl to one of three contents. The checks share
 * _newPackagesToInstall and _isServerAccessible, and the chosen content is built from them.
 */
namespace FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels
{
    using DevExpress.Mvvm;
    using DevExpress.Mvvm.DataAnnotations;
    using DevExpress.Mvvm.POCO;
    using InfrastructureLayer.Adapters;
    using NuGet;
    using FenleLix.Localization;
    using FenleLix.Localization.Properties;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// ViewModelSource.Create in Create builds a runtime subclass of this POCO view model, which is
    /// why the constructor is protected rather than public.
    /// </summary>
    [POCOViewModel]
    public class FirmwareDownloaderViewModel : ViewModelBase
    {
        public delegate void LoadingStarted();
        private readonly IFirmwareUpdateContentFactory _firmwareUpdateContentFactory;
        /// <summary>
        /// Invoking this delegate runs LoadingStarting, subscribed in the constructor, which starts
        /// ShowFirmwareToUpdate without the invoker waiting for it to finish.
        /// </summary>
        public LoadingStarted LoadingStartedHandler;
        /// <summary>
        /// Holds feed packages that no matching installed configuration covers;
        /// FindNewPackagesToInstall appends to it, and it is emptied as a whole only at the start
        /// of SelectPackagesToDownload.
        /// </summary>
        private List<IPackage> _newPackagesToInstall = new List<IPackage>();
        private List<IPackage> _packagesToInstall = new List<IPackage>();
        /// <summary>
        /// _packagesToUpdate1 and _devicesToUpdate1 hold the lists given to SetData by reference;
        /// ShowFirmwareToUpdate copies them into _packagesToInstall and _devicesToUpdate, so the
        /// exposed lists are separate from the caller's.
        /// </summary>
        private List<IPackage> _packagesToUpdate1 = new List<IPackage>();
        private List<DeviceViewModel> _devicesToUpdate1 = new List<DeviceViewModel>();
        private List<DeviceViewModel> _devicesToUpdate = new List<DeviceViewModel>();
        private BaseFirmwareDownloadViewModel _baseFirmwareDownloaderViewModel;
        /// <summary>
        /// Set to true before each check pass in SelectPackagesToDownload; it becomes false only on
        /// a WebException in the Modbus check or on a caught exception whose inner exception is a
        /// WebException or InvalidOperationException.
        /// </summary>
        private bool _isServerAccessible = false;

        public MainWindowViewModel ParentViewModel { get; set; }
        /// <summary>
        /// If this is still null when a check runs, GetPackages throws inside that check's try
        /// block, the exception is only logged, and that check adds no packages.
        /// </summary>
        private IPackageRepository PackageRepository { get; set; }

        /// <summary>
        /// Returns the live list, not a copy, so callers see later check results and can change the
        /// list themselves.
        /// </summary>
        public List<IPackage> NewPackagesToInstall
        {
            get
            {
                return _newPackagesToInstall;
            }
        }

        /// <summary>
        /// Exposes the copy made by CloneLists as read-only; the list object is replaced each time
        /// ShowFirmwareToUpdate runs.
        /// </summary>
        public IReadOnlyList<IPackage> PackagesToInstall
        {
            get
            {
                return _packagesToInstall;
            }
        }

        public IReadOnlyList<DeviceViewModel> DevicesToUpdate
        {
            get
            {
                return _devicesToUpdate;
            }
        }

        public BaseFirmwareDownloadViewModel FirmwareDownloaderContentControl
        {
            get { return _baseFirmwareDownloaderViewModel;}
            set
            {
                _baseFirmwareDownloaderViewModel = value;
                this.RaisePropertyChanged(vm => vm.FirmwareDownloaderContentControl);
            }
        }

        protected FirmwareDownloaderViewModel(MainWindowViewModel parentViewModel, IFirmwareUpdateContentFactory firmwareUpdateContentFactory)
        {
            // A null factory throws ArgumentNullException here, before the loading handler is
            // subscribed.
            this._firmwareUpdateContentFactory = firmwareUpdateContentFactory ?? throw new ArgumentNullException(nameof(firmwareUpdateContentFactory));
            ParentViewModel = parentViewModel;
            LoadingStartedHandler += LoadingStarting;
        }

        /// <summary>
        /// Declared async void so it fits the void-returning LoadingStarted delegate; an exception
        /// from ShowFirmwareToUpdate therefore does not come back to whoever invoked the handler.
        /// </summary>
        private async void LoadingStarting()
        {
            await ShowFirmwareToUpdate();
        }

        public static FirmwareDownloaderViewModel Create(MainWindowViewModel parentViewModel, IFirmwareUpdateContentFactory firmwareUpdateContentFactory)
        {
            return ViewModelSource.Create(() => new FirmwareDownloaderViewModel(parentViewModel, firmwareUpdateContentFactory));
        }

        /// <summary>
        /// Expects SetData to have run first, because SetData supplies the lists copied here and
        /// the repository the checks read.
        /// </summary>
        public async Task ShowFirmwareToUpdate()
        {
            CloneLists(_devicesToUpdate1, _packagesToUpdate1);
            await SelectPackagesToDownload();

            // When the server cannot be reached, the content shows the connection error.
            if (_isServerAccessible)
            {
                // Any one non-empty list is enough for the full content. For example, no devices,
                // one package passed to SetData and no new feed packages still shows it; only all
                // three empty gives the no-content view.
                if (DevicesToUpdate.Any() || PackagesToInstall.Any() || NewPackagesToInstall.Any())
                {
                    FirmwareDownloaderContentControl = AvailableFirmwareViewModel.Create(this,
                        _firmwareUpdateContentFactory,
                        DevicesToUpdate,
                        PackagesToInstall,
                        NewPackagesToInstall);
                }
                else
                {
                    FirmwareDownloaderContentControl = AvailableFirmwareViewModel.CreateWithNoContent(this, _firmwareUpdateContentFactory);
                }
            }
            else
            {
                FirmwareDownloaderContentControl = AvailableFirmwareViewModel.CreateWithNoContent(this,
                        _firmwareUpdateContentFactory,
                connectionError: true);
            }
        }

        /// <summary>
        /// The lists are stored by reference and copied only when ShowFirmwareToUpdate runs, so
        /// changes made to them before then are picked up. The loading content stays until that run
        /// replaces it.
        /// </summary>
        public void SetData(List<DeviceViewModel> devicesToUpdate, List<IPackage> packagesToUpdate)
        {
            PackageRepository = Configurer.CommonObjects.Firmware.FirmwarePackageRepositoryFactory.GetInstance();
            _devicesToUpdate1 = devicesToUpdate;
            _packagesToUpdate1 = packagesToUpdate;
            FirmwareDownloaderContentControl = AvailableFirmwareViewModel.CreateWithLoadingContent(this, _firmwareUpdateContentFactory);
        }

        /// <summary>
        /// Drops any new package whose Id matches a package already to install, so it is not listed
        /// twice. For example, new A and B with B already to install leaves only A. Each install
        /// package removes only the first match, so of two new B entries one would stay.
        /// </summary>
        private async Task SelectPackagesToDownload()
        {
            _newPackagesToInstall.Clear();

            try
            {
                _isServerAccessible = true;
                await CheckForFirmwareUpdates();
                if (NewPackagesToInstall.Any())
                {
                    foreach (var package in _packagesToInstall)
                    {
                        if (_newPackagesToInstall.Any(newPackage => newPackage.Id == package.Id))
                        {
                            _newPackagesToInstall.Remove(_newPackagesToInstall.FirstOrDefault(newPackage => newPackage.Id == package.Id));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Matching uses the exact type name, so subclasses with other names do not match.
                // Any other exception leaves the flag true, and the method still returns without
                // the de-duplication loop.
                if (ex.InnerException?.GetType().Name == "WebException")
                {
                    _isServerAccessible = false;
                }
                else if (ex.InnerException?.GetType().Name == "InvalidOperationException")
                {
                    _isServerAccessible = false;
                }
                return;
            }
        }

        /// <summary>
        /// Polls every 100 ms, with no time limit, until the main model exists, since each check
        /// reads ParentViewModel.Model.Communications. Results are appended to
        /// _newPackagesToInstall without clearing it first, and the return value says whether that
        /// list has any entries.
        /// </summary>
        public async Task<bool> IsNewFirmwareAvailable()
        {
            while (ParentViewModel.Model == null)
            {
                await Task.Delay(100);
            }
            PackageRepository = Configurer.CommonObjects.Firmware.FirmwarePackageRepositoryFactory.GetInstance();
            await CheckForFirmwareUpdates();
            return NewPackagesToInstall.Any();
        }

        /// <summary>
        /// Each of the four checks catches its own exceptions, so a failure in one does not stop
        /// the rest, and all of them append to the same list.
        /// </summary>
        private async Task CheckForFirmwareUpdates()
        {
            await CheckForModbusRtuFirmwareUpdates();
            await CheckForJalmenexFirmwareUpdates();
            await CheckForAutoDetectionFirmwareUpdates();
            await CheckForHartFirmwareUpdates();
        }

        /// <summary>
        /// Loads the latest-version feed packages tagged Modbus on a worker thread and keeps those
        /// with an owner containing the app name. It then compares them with the configurations of
        /// the communication whose ProtocolName equals FileConfigurationProtocolName. When no
        /// communication matches, null is passed and every filtered package counts as new.
        /// </summary>
        private async Task CheckForModbusRtuFirmwareUpdates()
        {
            try
            {
                var modbusRtuCommunication = ParentViewModel.Model.Communications.FirstOrDefault(communication => communication.ProtocolName == FenleLix.Brand.Properties.Resources.FileConfigurationProtocolName);
                var packagesFeed = await Task.Run(() => PackageRepository.GetPackages().Where(package => package.IsLatestVersion &&
                                                                                                        package.Tags != null &&
                                                                                                        package.Tags.Contains(Resources.Modbus)).ToList());
                var devicesFilteredByServer = packagesFeed.FindAll(package => package.Owners.Any(owner => owner.Contains(FenleLix.Brand.Properties.Resources.AppName)));

                FindNewPackagesToInstall(devicesFilteredByServer, modbusRtuCommunication?.DeviceConfigurations);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // Only this check marks the server unreachable; the other three checks only log
                // the exception.
                if (ex is WebException || ex.InnerException is WebException)
                {
                    _isServerAccessible = false;
                }
                return;
            }
        }

        private async Task CheckForJalmenexFirmwareUpdates()
        {
            try
            {
                // Follows the same steps as the Modbus check, except that the protocol name is
                // compared ignoring case, the tag is Jalmenex, and packages are matched by Title.
                var jalmenexCommunication = ParentViewModel.Model.Communications.FirstOrDefault(communication => string.Equals(communication.ProtocolName, FenleLix.Brand.Properties.Resources.FileConfigurationProtocolName, StringComparison.CurrentCultureIgnoreCase));
                var packagesFeed = await Task.Run(() => PackageRepository.GetPackages().Where(package => package.IsLatestVersion &&
                                                                                                        package.Tags != null &&
                                                                                                        package.Tags.Contains(Resources.Jalmenex)).ToList());
                var devicesFilteredByServer = packagesFeed.FindAll(package => package.Owners.Any(owner => owner.Contains(FenleLix.Brand.Properties.Resources.AppName)));

                FindNewPackagesToInstall(devicesFilteredByServer, jalmenexCommunication?.DeviceConfigurations, isJalmenexProtocol: true);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return;
            }
        }

        private async Task CheckForAutoDetectionFirmwareUpdates()
        {
            try
            {
                // Chooses the communication by its Title equalling MxProtocolName rather than by
                // ProtocolName.
                var autoDetectionCommunication = ParentViewModel.Model.Communications.FirstOrDefault(communication => communication.Title == FenleLix.Brand.Properties.Resources.MxProtocolName);
                var packagesFeed = await Task.Run(() => PackageRepository.GetPackages().Where(package => package.IsLatestVersion &&
                                                                                                        package.Tags != null &&
                                                                                                        package.Tags.Contains(Resources.AutoDetection)).ToList());
                var devicesFilteredByServer = packagesFeed.FindAll(package => package.Owners.Any(owner => owner.Contains(FenleLix.Brand.Properties.Resources.AppName)));

                FindNewPackagesToInstall(devicesFilteredByServer, autoDetectionCommunication?.DeviceConfigurations);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return;
            }
        }

        private async Task CheckForHartFirmwareUpdates()
        {
            try
            {
                // Uses the same communication lookup as the Modbus check, so both checks compare
                // against that communication's configurations.
                var hartCommunication = ParentViewModel.Model.Communications.FirstOrDefault(communication => communication.ProtocolName == FenleLix.Brand.Properties.Resources.FileConfigurationProtocolName);
                var packagesFeed = await Task.Run(() => PackageRepository.GetPackages().Where(package => package.IsLatestVersion &&
                                                                                                        package.Tags != null &&
                                                                                                        package.Tags.Contains(Resources.Hart)).ToList());
                var devicesFilteredByServer = packagesFeed.FindAll(package => package.Owners.Any(owner => owner.Contains(FenleLix.Brand.Properties.Resources.AppName)));

                FindNewPackagesToInstall(devicesFilteredByServer, hartCommunication?.DeviceConfigurations);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return;
            }
        }

        /// <summary>
        /// A package counts as installed when some configuration matches it and
        /// VersionChecker.IsCurrentVersionEqualOrHigher returns true for the package version and
        /// the configuration version. Every other package is appended, so a package that matches no
        /// configuration is always new. Matching is by Id ignoring case, or for Jalmenex by the
        /// package Title equalling the configuration Id exactly.
        /// </summary>
        private void FindNewPackagesToInstall(IReadOnlyList<IPackage> packagesFeed, IReadOnlyList<Configurer.CommonObjects.Interfaces.IDeviceConfiguration> installedConfigurations, bool isJalmenexProtocol = false)
        {
            // With no communication for the protocol, nothing counts as installed, so the whole
            // filtered feed is new.
            if (installedConfigurations == null)
            {
                _newPackagesToInstall.AddRange(packagesFeed);
                return;
            }

            foreach (var package in packagesFeed)
            {
                bool isPackageInstalled = false;
                foreach (var installedConfiguration in installedConfigurations)
                {
                    if (!isJalmenexProtocol)
                    {
                        // Version.Parse runs only once the Id matches. If it throws on an
                        // unparsable string, the calling check logs the exception, packages
                        // already appended stay, and the rest of that feed is skipped.
                        if (string.Equals(package.Id, installedConfiguration.Id, StringComparison.CurrentCultureIgnoreCase) &&
                             Configurer.CommonObjects.Firmware.VersionChecker.IsCurrentVersionEqualOrHigher(Version.Parse(package.Version.ToString()), Version.Parse(installedConfiguration.Version)))
                        {
                            isPackageInstalled = true;
                            break;
                        }
                    }
                    else
                    {
                        if (package.Title == installedConfiguration.Id &&
                             Configurer.CommonObjects.Firmware.VersionChecker.IsCurrentVersionEqualOrHigher(Version.Parse(package.Version.ToString()), Version.Parse(installedConfiguration.Version)))
                        {
                            isPackageInstalled = true;
                            break;
                        }
                    }
                }

                if (!isPackageInstalled)
                {
                    _newPackagesToInstall.Add(package);
                }
            }
        }

        /// <summary>
        /// Copies the caller's lists into new lists, so later Add or Remove calls on the caller's
        /// lists do not change these; the device and package objects themselves are shared.
        /// </summary>
        private void CloneLists(List<DeviceViewModel> devicesToUpdate, List<IPackage> packagesToUpdate)
        {
            var clonedDevicesToUpdate = new DeviceViewModel[devicesToUpdate.Count];
            devicesToUpdate.CopyTo(clonedDevicesToUpdate);
            _devicesToUpdate = clonedDevicesToUpdate.ToList();

            var clonedPackagesToUpdate = new IPackage[packagesToUpdate.Count];
            packagesToUpdate.CopyTo(clonedPackagesToUpdate);
            _packagesToInstall = clonedPackagesToUpdate.ToList();
        }
    }
}
