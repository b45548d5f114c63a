/*
 * Holds the rows of the available-firmware table as AutoUpdateFirmwareInfo items built from NuGet
 * packages. Rows for the devices' packages are created at construction, and ReformPackages adds or
 * removes rows for the new packages. Firmwares is the shared state: its CollectionChanged handler
 * hooks each row's PropertyChanged, so a row edit recomputes the parent's IsUpdateAvailable flag
 * from the checked rows and the devices' target packages. LoadPackages hands the same rows to four
 * downloader groups in turn, and a lost connection in a group shows a notification.
 * CellMergeCommand lets the grid merge equal Category cells.
 */
namespace FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels.AvailableFirmwareContentViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Configurer.CommonObjects.Firmware;

    using DevExpress.Mvvm;
    using DevExpress.Mvvm.DataAnnotations;
    using DevExpress.Mvvm.POCO;
    using DevExpress.Xpf.Grid;

    using FenleLix.FirmwareAutoUpdateModels;
    using FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels.Downloaders;

    using NuGet;
    using FenleLix.Localization.Properties;
    using UIThemes;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Collections.Specialized;
    using System.ComponentModel;

    /// <summary>
    /// Instances are meant to come from Create, where ViewModelSource builds a runtime subclass
    /// that adds change notification to virtual properties such as Firmwares.
    /// </summary>
    [POCOViewModel]
    public class TableContentViewModel : AvailableFirmwareContentViewModel
    {
        /// <summary>
        /// Starts true to match the checked state given to rows built from DevicesPackages.
        /// </summary>
        private bool _areAllFirmwaresChecked = true;

        public virtual Bitmap OkIcon => Icons16Pixel.Ok1;

        public virtual Bitmap BlankedIcon => Icons16Pixel.Blanked;

        public bool AreAllFirmwaresChecked
        {
            get => _areAllFirmwaresChecked;
            // Pushes the value to every row; each row's property change can then run
            // Item_PropertyChanged, which recomputes IsUpdateAvailable.
            set
            {
                _areAllFirmwaresChecked = value;
                foreach (var firmwareInfo in Firmwares)
                {
                    firmwareInfo.IsChecked = _areAllFirmwaresChecked;
                }
            }
        }

        private IReadOnlyList<IPackage> NewPackages { get; }

        private IReadOnlyList<IPackage> DevicesPackages { get; }

        public IReadOnlyList<DeviceViewModel> DevicesToUpdate { get; }

        public virtual ObservableCollection<AutoUpdateFirmwareInfo> Firmwares { get; set; }

        public ICommand CellMergeCommand { get; }

        /// <summary>
        /// Prevent using parameterless constructor.
        /// </summary>
        protected TableContentViewModel(FirmwareDownloaderViewModel parentViewModel, IReadOnlyList<DeviceViewModel> devicesToUpdate, IReadOnlyList<IPackage> devicesPackages, IReadOnlyList<IPackage> newPackages)
        {
            // All fields are assigned before InitializeDataSource runs, because it reads
            // DevicesPackages.
            ParentViewModel = parentViewModel;
            DevicesPackages = devicesPackages;
            NewPackages = newPackages;
            DevicesToUpdate = devicesToUpdate;
            CellMergeCommand = new DelegateCommand<CellMergeEventArgs>(e => CellMerging(e));
            InitializeDataSource();

        }

        /// <summary>
        /// Create instance of TableContentViewModel.
        /// </summary>
        /// <returns>TableContentViewModel instance.</returns>
        public static TableContentViewModel Create(FirmwareDownloaderViewModel parentViewModel, IReadOnlyList<DeviceViewModel> devicesToUpdate, IReadOnlyList<IPackage> devicesPackages, IReadOnlyList<IPackage> newPackages)
        {
            return ViewModelSource.Create(() => new TableContentViewModel(parentViewModel, devicesToUpdate, devicesPackages, newPackages));
        }

        private void InitializeDataSource()
        {
            Firmwares = new ObservableCollection<AutoUpdateFirmwareInfo>();
            // Subscribed before any row is added, so every row added here or later has its
            // PropertyChanged hooked by Items_CollectionChanged.
            Firmwares.CollectionChanged += OnCollectionChanged;

            // A null list leaves the table empty.
            if (DevicesPackages != null)
            {
                foreach (var package in DevicesPackages)
                {
                    // Category is the resource string keyed "GroupName" plus the file name part of
                    // Title, or that file name when no resource exists. Packages whose Tags
                    // contain Resources.Jalmenex get an empty LocalizedName and Name; others show
                    // Summary, or Id when Summary is empty.
                    Firmwares.Add(new AutoUpdateFirmwareInfo
                    {
                        Category = Resources.ResourceManager.GetString(Path.GetFileName("GroupName" + Path.GetFileName(package.Title))) ?? Path.GetFileName(package.Title),
                        LocalizedName = package.Tags.Contains(Resources.Jalmenex) ? string.Empty : !string.IsNullOrEmpty((package.Summary)) ? package.Summary : package.Id,
                        Name = package.Tags.Contains(Resources.Jalmenex) ? string.Empty : package.Id,
                        Description = package.Description,
                        FirmwareVersion = package.Version.ToString(),
                        IsChecked = true,
                        IsInstalled = false,
                        IsNotInstalled = true,
                        Package = package,
                    });
                }
            }
        }

        /// <summary>
        /// Delete installed or add new packages.
        /// </summary>
        /// <param name="isNeedToShowNewPackages">Determine that that namespace showed or not.</param>
        public override void ReformPackages(bool isNeedToShowNewPackages)
        {
            // True appends one row per new package, checked according to AreAllFirmwaresChecked;
            // false removes those rows again.
            if (isNeedToShowNewPackages)
            {
                if (NewPackages == null)
                {
                    return;
                }

                foreach (var package in NewPackages)
                {
                    Firmwares.Add(new AutoUpdateFirmwareInfo
                    {
                        Category = Resources.ResourceManager.GetString(Path.GetFileName("GroupName" + Path.GetFileName(package.Title))) ?? Path.GetFileName(package.Title),
                        LocalizedName = package.Tags.Contains(Resources.Jalmenex) ? string.Empty : !string.IsNullOrEmpty(package.Summary) ? package.Summary : package.Id,
                        Name = package.Tags.Contains(Resources.Jalmenex) ? string.Empty : package.Id,
                        Description = package.Description,
                        FirmwareVersion = package.Version.ToString(),
                        IsChecked = AreAllFirmwaresChecked,
                        IsInstalled = false,
                        IsNotInstalled = true,
                        Package = package,
                    });
                }
            }
            else
            {
                if (NewPackages == null)
                {
                    return;
                }

                foreach (var package in NewPackages)
                {
                    // Category and name are computed exactly as when the row was added, so the
                    // lookup below can find it.
                    string packageCategory = Resources.ResourceManager.GetString(Path.GetFileName("GroupName" + Path.GetFileName(package.Title))) ?? Path.GetFileName(package.Title);
                    string packageLocalizedName = package.Tags.Contains(Resources.Jalmenex) ? string.Empty : !string.IsNullOrEmpty(package.Summary) ? package.Summary : package.Id;

                    // Rows are matched on Category, LocalizedName and the package itself, so a row
                    // from DevicesPackages with the same category and name is left in place.
                    if (Firmwares.Any(firmware => firmware.Category == packageCategory && firmware.LocalizedName == packageLocalizedName && firmware.Package == package))
                    {
                        // Only the first matching row is removed for each package.
                        Firmwares.Remove(Firmwares.FirstOrDefault(firmware => firmware.Category == packageCategory && firmware.LocalizedName == packageLocalizedName && firmware.Package == package));
                    }
                }
            }
        }

        /// <summary>
        /// Update data in all RowGroup.
        /// </summary>
        public void AllFirmwaresChecked()
        {
            // Toggles every row: from true all rows are unchecked, from false all are checked.
            AreAllFirmwaresChecked = !AreAllFirmwaresChecked;
        }

        /// <summary>
        /// Merge cell with the same content.
        /// </summary>
        public void CellMerging(CellMergeEventArgs e)
        {
            // Adjacent Category cells merge when their values are equal; object.Equals also lets
            // two null values merge.
            if (e.Column.FieldName == "Category")
            {
                if (object.Equals(e.CellValue1, e.CellValue2))
                {
                    e.Merge = true;
                    e.Handled = true;
                }
            }
            else if (e.Column.FieldName == "LocalizedName" || e.Column.FieldName == "FirmwareVersion" || e.Column.FieldName == "Description" || e.Column.FieldName == "IsChecked" || e.Column.FieldName == "IsInstalled")
            {
                // These columns never merge; any other column is left unhandled, so the grid
                // applies its default.
                e.Merge = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Groups run one after another, and each picks its rows from the whole Firmwares list
        /// through PackagesSelector. With no connection, each non-empty group shows its own
        /// notification, so up to four can appear.
        /// </summary>
        public override async Task LoadPackages()
        {
            await DownloadModbusPackages();
            await DownloadHartPackages();
            await DownloadJalmenexPackages();
            await DownloadAutoDetectionPackages();
        }


        private async Task DownloadModbusPackages()
        {
            var modbusPackages = PackagesSelector.SelectModbusPackages(Firmwares);
            // An empty selection skips the downloader and shows nothing.
            if (modbusPackages.Any())
            {
                var result = await ModbusPackagesDownloader.Create(ParentViewModel.ParentViewModel).DownloadPackages(Firmwares, modbusPackages);

                // Any result other than NoConnection ends quietly; only a lost connection is
                // reported.
                if (result != DownloadResult.NoConnection)
                {
                    return;
                }

                ShowNotification();
            }
        }

        private async Task DownloadHartPackages()
        {
            var hartPackages = PackagesSelector.SelectHartPackages(Firmwares);
            // Same pattern as the Modbus group: an empty selection skips, and only NoConnection
            // leads to ShowNotification.
            if (hartPackages.Any())
            {
                var result = await HartPackagesDownloader.Create(ParentViewModel.ParentViewModel).DownloadPackages(Firmwares, hartPackages);

                if (result != DownloadResult.NoConnection)
                {
                    return;
                }

                ShowNotification();
            }
        }

        private async Task DownloadJalmenexPackages()
        {
            var jalmenexPackages = PackagesSelector.SelectJalmenexPackages(Firmwares);
            // Same pattern again: nothing happens without matching rows, and only NoConnection is
            // reported.
            if (jalmenexPackages.Any())
            {
                var result = await JalmenexPackagesDownloader.Create(ParentViewModel.ParentViewModel).DownloadPackages(Firmwares, jalmenexPackages);

                if (result != DownloadResult.NoConnection)
                {
                    return;
                }

                ShowNotification();
            }
        }

        private async Task DownloadAutoDetectionPackages()
        {
            var autoDetectionPackages = PackagesSelector.SelectAutoDetectionPackages(Firmwares);
            // Last group in LoadPackages, following the same skip and report rules.
            if (autoDetectionPackages.Any())
            {
                var result = await AutoDetectionPackagesDownloader.Create(ParentViewModel.ParentViewModel).DownloadPackages(Firmwares, autoDetectionPackages);

                if (result != DownloadResult.NoConnection)
                {
                    return;
                }

                ShowNotification();
            }
        }

        private void ShowNotification()
        {
            // The service comes from the parent's own ParentViewModel. ShowAsync is not awaited,
            // so the caller moves on to the next group while the notification shows.
            var notification = ParentViewModel.ParentViewModel.NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.FirmwareAutoUpdate_InternetConnectionLostTitle, Resources.FirmwareAutoUpdate_InternetConnectionLostDescription, false));
            notification.ShowAsync();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Items_CollectionChanged(e);
        }

        private void Items_CollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Removed rows are unhooked so they no longer affect IsUpdateAvailable.
            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    ((INotifyPropertyChanged)oldItem).PropertyChanged -= Item_PropertyChanged;
                }
            }
            // Added rows are hooked; the cast requires each item to implement
            // INotifyPropertyChanged.
            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {
                    ((INotifyPropertyChanged)newItem).PropertyChanged += Item_PropertyChanged;
                }
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reset to false first, then set to true below if a checked row serves any device.
            ParentViewModel.FirmwareDownloaderContentControl.IsUpdateAvailable = false;
            // With null DevicesToUpdate the flag stays false.
            if (DevicesToUpdate != null)
            {
                foreach (var deviceToUpdate in DevicesToUpdate)
                {
                    // Matches the package Id against either the device's PackageToUpdate or its
                    // PackageToDownload. For example, a device whose PackageToUpdate has Id A
                    // turns the flag on once a row with Id A is checked, and unchecking the only
                    // such row turns it off again.
                    if (Firmwares.Any(firmwareInfo =>
                        firmwareInfo.IsChecked &&
                        (firmwareInfo.Package.Id == deviceToUpdate.PackageToUpdate?.Id || firmwareInfo.Package.Id == deviceToUpdate.PackageToDownload?.Id)
                    ))
                        ParentViewModel.FirmwareDownloaderContentControl.IsUpdateAvailable = true;
                }
            }
        }
    }
}
