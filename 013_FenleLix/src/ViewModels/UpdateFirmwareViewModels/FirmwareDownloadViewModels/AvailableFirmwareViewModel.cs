/*
 * Backs a firmware download dialog whose body is one of three content view models: a package
 * table, an empty view that can flag a connection error, or a loading view. Each public Create
 * method picks which one. Two user preferences are read from application settings at construction
 * and written back on every set. LoadAndUpdate and Load both download through the current content
 * and clear IsNotDownloading while they run. LoadAndUpdate then closes this dialog and opens the
 * firmware updater wizard in a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using NuGet;
using FenleLix.Localization.Properties;
using FenleLix.InfrastructureLayer.Adapters;
using FenleLix.InfrastructureLayer.Adapters.Presenters;
using FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels.AvailableFirmwareContentViewModels;
using FenleLix.ApplicationLayer.FirmwareUpdateData;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels
{
    /// <summary>
    /// With this attribute, ViewModelSource generates a subclass that raises change notifications
    /// for virtual auto-properties such as IsNotDownloading; the constructors are protected so
    /// instances come from the static Create methods.
    /// </summary>
    [POCOViewModel]
    public class AvailableFirmwareViewModel : BaseFirmwareDownloadViewModel
    {
        /// <summary>
        /// Required non-null by every constructor; handed to the updater wizard in LoadAndUpdate.
        /// </summary>
        private readonly IFirmwareUpdateContentFactory _firmwareUpdateContentFactory;

        private AvailableFirmwareContentViewModel _availableFirmwareContentViewModel;
        private bool _isNeedToShowUpdateNotification;
        private bool _isNeedToShowProjectDevicesOnly;

        private bool _isUpdateAvailable;
        /// <summary>
        /// Only the table constructor sets this, to whether any device needs updating; the other
        /// constructors leave it false.
        /// </summary>
        public override bool IsUpdateAvailable
        {
            get => _isUpdateAvailable;
            set
            {
                _isUpdateAvailable = value;
                this.RaisePropertyChanged(vm => vm.IsUpdateAvailable);
            }
        }

        /// <summary>
        /// Идет ли загрузка файлов с сервера
        /// </summary>
        public virtual bool IsNotDownloading { get; set; }

        private IReadOnlyList<IPackage> PackagesToInstall { get; }
        /// <summary>
        /// Assigned only by the table constructor; the no-content and loading constructors leave it
        /// null.
        /// </summary>
        public IReadOnlyList<DeviceViewModel> DevicesToUpdate { get; }

        public AvailableFirmwareContentViewModel AvailableFirmwareContentControl
        {
            get => _availableFirmwareContentViewModel;
            set
            {
                _availableFirmwareContentViewModel = value;
                this.RaisePropertyChanged(vm => vm.AvailableFirmwareContentControl);
            }
        }

        /// <summary>
        /// The setter saves the choice to settings and then rebuilds the package list on the
        /// current content, so content must already be assigned before the first set.
        /// </summary>
        public bool IsNeedToShowProjectDevicesOnly
        {
            get => _isNeedToShowProjectDevicesOnly;
            set
            {
                _isNeedToShowProjectDevicesOnly = value;
                Properties.Settings.Default.IsNeedToShowProjectDevicesOnly = value;
                Properties.Settings.Default.Save();
                // The argument is the negation: true here (project devices only) passes false.
                AvailableFirmwareContentControl.ReformPackages(!_isNeedToShowProjectDevicesOnly);
                this.RaisePropertyChanged(vm => vm.IsNeedToShowProjectDevicesOnly);
            }
        }

        /// <summary>
        /// Saved to settings on every set; unlike the project filter, it does not touch the
        /// content.
        /// </summary>
        public bool IsNeedToShowUpdateNotification
        {
            get => _isNeedToShowUpdateNotification;
            set
            {
                _isNeedToShowUpdateNotification = value;
                Properties.Settings.Default.IsNeedToShowUpdateNotification = value;
                Properties.Settings.Default.Save();
                this.RaisePropertyChanged(vm => vm.IsNeedToShowUpdateNotification);
            }
        }


        /// <summary>
        /// Table constructor; devicesToUpdate must be non-null because Any() is called on it, and
        /// an empty list gives IsUpdateAvailable false.
        /// </summary>
        protected AvailableFirmwareViewModel(
            FirmwareDownloaderViewModel parentViewModel,
            IFirmwareUpdateContentFactory firmwareUpdateContentFactory,
            IReadOnlyList<DeviceViewModel> devicesToUpdate,
            IReadOnlyList<IPackage> devicesPackages,
            IReadOnlyList<IPackage> newPackages)
        {
            _firmwareUpdateContentFactory = firmwareUpdateContentFactory ?? throw new ArgumentNullException(nameof(firmwareUpdateContentFactory));
            
            ParentViewModel = parentViewModel;
            DevicesToUpdate = devicesToUpdate;

            IsUpdateAvailable = devicesToUpdate.Any();
            IsNotDownloading = true;

            AvailableFirmwareContentControl = TableContentViewModel.Create(
                    parentViewModel,
                    devicesToUpdate,
                    devicesPackages,
                    newPackages);

            // Must follow the content assignment above, since this setter calls ReformPackages on
            // it; it also saves the just-read values back to settings.
            IsNeedToShowProjectDevicesOnly = Properties.Settings.Default.IsNeedToShowProjectDevicesOnly;
            IsNeedToShowUpdateNotification = Properties.Settings.Default.IsNeedToShowUpdateNotification;
        }

        public static AvailableFirmwareViewModel Create(
            FirmwareDownloaderViewModel parentViewModel,
            IFirmwareUpdateContentFactory firmwareUpdateContentFactory,
            IReadOnlyList<DeviceViewModel> devicesToUpdate,
            IReadOnlyList<IPackage> devicesPackages,
            IReadOnlyList<IPackage> newPackages)

        {
            // Builds the generated POCO subclass; calling the constructor directly would lose
            // notifications for the virtual properties.
            return ViewModelSource.Create(() => new AvailableFirmwareViewModel(
                parentViewModel, 
                firmwareUpdateContentFactory,
                devicesToUpdate,
                devicesPackages,
                newPackages));
        }


        /// <summary>
        /// No-content constructor; connectionError is passed on so the empty view can show a
        /// connection failure.
        /// </summary>
        protected AvailableFirmwareViewModel(FirmwareDownloaderViewModel parentViewModel, IFirmwareUpdateContentFactory firmwareUpdateContentFactory, bool connectionError = false)
        {
            _firmwareUpdateContentFactory = firmwareUpdateContentFactory ?? throw new ArgumentNullException(nameof(firmwareUpdateContentFactory));
            
            ParentViewModel = parentViewModel;
            AvailableFirmwareContentControl = NoContentViewModel.Create(parentViewModel, connectionError);

            // Same ordering as in the table constructor: content first, then settings.
            IsNeedToShowProjectDevicesOnly = Properties.Settings.Default.IsNeedToShowProjectDevicesOnly;
            IsNeedToShowUpdateNotification = Properties.Settings.Default.IsNeedToShowUpdateNotification;
        }

        public static AvailableFirmwareViewModel CreateWithNoContent(
            FirmwareDownloaderViewModel parentViewModel,
            IFirmwareUpdateContentFactory firmwareUpdateContentFactory,
            bool connectionError = false)
        {
            return ViewModelSource.Create(() => new AvailableFirmwareViewModel(parentViewModel, firmwareUpdateContentFactory, connectionError));
        }

        /// <summary>
        /// Loading constructor; the loading view is created with false.
        /// </summary>
        protected AvailableFirmwareViewModel(FirmwareDownloaderViewModel parentViewModel, IFirmwareUpdateContentFactory firmwareUpdateContentFactory)
        {
            _firmwareUpdateContentFactory = firmwareUpdateContentFactory ?? throw new ArgumentNullException(nameof(firmwareUpdateContentFactory));
            
            ParentViewModel = parentViewModel;
            AvailableFirmwareContentControl = LoadingContentViewModel.Create(parentViewModel, false);

            IsNeedToShowProjectDevicesOnly = Properties.Settings.Default.IsNeedToShowProjectDevicesOnly;
            IsNeedToShowUpdateNotification = Properties.Settings.Default.IsNeedToShowUpdateNotification;
        }

        public static AvailableFirmwareViewModel CreateWithLoadingContent(
            FirmwareDownloaderViewModel parentViewModel,
            IFirmwareUpdateContentFactory firmwareUpdateContentFactory)
        {
            return ViewModelSource.Create(() => new AvailableFirmwareViewModel(parentViewModel, firmwareUpdateContentFactory));
        }

        /// <summary>
        /// Загрузка и обновление пакетов
        /// </summary>
        public async Task LoadAndUpdate()
        {
            // Every exception from the try block is caught below, so the reset at the end runs
            // after both success and handled failure.
            IsNotDownloading = false;
            try
            {
                // The dialog closes and the wizard opens only if this download completes without
                // throwing.
                await AvailableFirmwareContentControl.LoadPackages();
                ParentViewModel.GetService<ICurrentDialogService>().Close();

                var firmwareUpdaterViewModel = FirmwareUpdaterViewModel.Create(ParentViewModel.ParentViewModel);

                var firmwareWizard = new FirmwareUpdaterWizard(firmwareUpdaterViewModel, _firmwareUpdateContentFactory);
                // Starts the wizard at device selection with this dialog's devices and a fresh
                // FirmwareHighestVersionData.
                firmwareWizard
                    .MoveToFirmwareDevicesSelectionStep(DevicesToUpdate, new FirmwareHighestVersionData());

                // Shown with an empty command list, so the dialog gets no standard buttons.
                ParentViewModel.ParentViewModel.FirmwareUpdateDialogService.ShowDialog(
                    new List<UICommand>(),
                    Resources.UploadFirmwareFullTitle,
                    firmwareUpdaterViewModel);

            }
            catch (Exception e)
            {
                // A WebException, direct or as the inner exception, changes the view.
                // Every other exception is shown to the user in a notification.
                if (e is WebException || e.InnerException?.GetType() == typeof(WebException))
                {
                    // Swaps the body for the empty view in its connection-error state instead of
                    // raising a notification.
                    AvailableFirmwareContentControl = NoContentViewModel.Create(ParentViewModel, true);
                }
                else
                {
                    ParentViewModel.ParentViewModel.NotificationService.CreateCustomNotification(new NotificationViewModel(
                        Resources.UploadFirmwareFullTitle, e.Message, false)).ShowAsync();
                }
            }

            IsNotDownloading = true;
        }
        /// <summary>
        /// Downloads the packages without opening the wizard. A connection loss or any other
        /// failure raises a notification here; the content is left as it was.
        /// </summary>
        public async Task Load()
        {
            IsNotDownloading = false;
            try
            {
                await AvailableFirmwareContentControl.LoadPackages();
            }
            catch (Exception e)
            {
                // Matches a WebException thrown directly or wrapped exactly once; one nested two
                // levels deep falls to the generic message branch.
                if (e is WebException || e.InnerException?.GetType() == typeof(WebException))
                {
                    ParentViewModel.ParentViewModel.NotificationService.CreateCustomNotification(new NotificationViewModel(
                        Resources.FirmwareAutoUpdate_InternetConnectionLostTitle,
                        Resources.FirmwareAutoUpdate_InternetConnectionLostDescription, false)).ShowAsync();
                }
                else
                {
                    ParentViewModel.ParentViewModel.NotificationService.CreateCustomNotification(new NotificationViewModel(
                        Resources.FirmwareDownloadingTitle, e.Message, false)).ShowAsync();
                }
            }

            IsNotDownloading = true;
        }


        #region CommandMethods

        /// <summary>
        /// Closes the dialog through the parent's current dialog service without downloading
        /// anything.
        /// </summary>
        public void Cancel()
        {
            ParentViewModel.GetService<ICurrentDialogService>().Close();
        }

        #endregion
    }
}
