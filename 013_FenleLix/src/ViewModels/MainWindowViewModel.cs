/*
 * Runs the main window of a device configuration program. It holds the project's device list, the
 * current selection, the ribbon button groups, the password and conflict popups, the watch window
 * and the firmware update bookkeeping. The constructor builds services and buttons, and subscribes
 * to static window closing and resize events. MEF then sets Model, whose setter wires the project
 * events, creates the tree factory and turns the project's devices into DeviceViewModels. Later
 * project or device-list changes repeat that conversion and rerun the online and firmware checks.
 * Selection changes go through OnSelectedDevicesChanged, which broadcasts a message that this
 * class also receives. Chart messages go out only while the graphics utility service reports the
 * required states.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using CommonMxCommunication.Communications;
using NuGet;
using Jalmenex.Common.CommonResources.CustomMessageBox;
using Jalmenex.Common.CommonResources.Extensions;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using Jalmenex.UI.Framework.AttachedProperties.EventsAttached;
using Jalmenex.UI.Framework.AttachedProperties.ResizeAttached;
using FenleLix.ApplicationLayer.Analytics;
using FenleLix.Classes;
using FenleLix.InfrastructureLayer;
using FenleLix.InfrastructureLayer.Adapters;
using FenleLix.InfrastructureLayer.Adapters.Presenters;
using FenleLix.InfrastructureLayer.Details.Factories;
using FenleLix.InfrastructureLayer.Details.Services;
using FenleLix.Messages;
using FenleLix.ViewModels.ReadWriteTreeNodesViewModels;
using FenleLix.Models;
using FenleLix.Factories;
using FenleLix.ViewModels.ClipboardViewModels;
using FenleLix.ViewModels.DeviceReplaceViewModels;
using FenleLix.ViewModels.ExpandCollapseTreeNodesViewModels;
using FenleLix.ViewModels.RibbonViewModels;
using FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels;
using FenleLix.ViewModels.SystemButtonsViewModels;
using FenleLix.ViewModels.UpdateFirmwareViewModels;
using FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels;
using FenleLix.Views;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Configurer.CommonObjects.Interfaces;
using Jalmenex.GraphicsUtility.Models;
using Jalmenex.GraphicsUtility.Services;
using PluginsCommonAccessLibrary;

namespace FenleLix.ViewModels
{
    /// <summary>
    /// Exported to MEF and marked as a DevExpress POCO view model, so its auto-implemented virtual
    /// properties raise change notifications in the generated subclass. Properties with their own
    /// bodies raise notifications by hand instead.
    /// </summary>
    [Export(typeof(MainWindowViewModel))]
    [POCOViewModel(ImplementINotifyPropertyChanging = true)]
    public class MainWindowViewModel : ISupportServices
    {
        #region Initialize

        /// <summary>
        /// Passes an empty "old value" so the SequenceEqual guard below lets the refresh run
        /// whenever SelectedDevices holds at least one item. When SelectedDevices is itself empty,
        /// the two sequences are equal and the call does nothing.
        /// </summary>
        public void UpdateSelectedDevices()
        {
            OnSelectedDevicesChanged(new ObservableCollection<DeviceViewModel>());
        }

        /// <summary>
        /// Follows the DevExpress POCO On&lt;Property&gt;Changed convention: the generated
        /// SelectedDevices setter calls it with the previous collection. The order of steps
        /// matters. The content is chosen first, then the lock and conflict checks may overwrite it
        /// with null, so a locked or conflicted device never shows its parameter view.
        /// </summary>
        protected void OnSelectedDevicesChanged(ObservableCollection<DeviceViewModel> oldValue)
        {
            // Compares elements in order, so {A,B} replaced by {B,A} still counts as a change and
            // refreshes the view, while replacing {A} with a new collection that holds {A} is
            // skipped.
            if (oldValue.SequenceEqual(SelectedDevices))
            {
                return;
            }

            // OnSelectionChanged in this class receives this message, closes the conflict popup
            // and re-evaluates the CanExecute state of the selection-dependent buttons.
            Messenger.Default.Send(new DeviceSelectionChangedMessage(SelectedDevices));
            // With two or more devices a combined tree is built. With one device that device's own
            // plugin content is shown. With none, FirstOrDefault yields null and the region is
            // empty.
            MainRegionContentControl = SelectedDevices.Count > 1
                ? SetViewForMultipleDevices()
                : SetViewForSingleDevice();

            // Depends on whether the project has any devices at all, not on whether any are
            // selected.
            DeviceSelectionVisibility = DevicesWithoutGroup.Count == 0 ? false : true;

            // Always the inverse of DeviceSelectionVisibility, so exactly one of the device list
            // and the empty-project hint is shown.
            EmptyProjectTooltipVisibility = !DeviceSelectionVisibility;
            
            
            // If any selected device is locked, the content stays hidden until UnlockDevices
            // verifies a password for every locked one. PopupCancelCommand and PopupClosedCommand
            // clear the selection instead.
            if(SelectedDevices.Any(dev => dev.IsLocked))
            {
                MainRegionContentControl = null;
                IsPasswordPopupOpen = true;
            }
            else
            {
                // Closes a popup left open from an earlier selection that contained a locked
                // device.
                IsPasswordPopupOpen = false;
            }

            // Conflicted devices only blank the view here. The conflict popup itself is opened by
            // OnDeviceItemClick.
            if(SelectedDevices.Any(dev => dev.IsConflicted))
            {
                MainRegionContentControl = null;
            }
        }

        /// <summary>
        /// Starts as Maximized, so the first resize away from a maximized window reports
        /// isMinimized as true.
        /// </summary>
        private WindowState _previousWindowState = WindowState.Maximized;

        public virtual ContentControl MainRegionContentControl { get; set; }

        /// <summary>
        /// The setter is private and has its own body, so it raises both notifications itself.
        /// Replacing the list also replaces the selection.
        /// </summary>
        public virtual ObservableCollection<DeviceViewModel> DevicesWithoutGroup
        {
            get => _devicesWithoutGroup;
            private set
            {
                _devicesWithoutGroup = value;
                // After a project load (_isLoadedFromProject true) the first device is selected.
                // After any other rebuild the last device in the new list is selected. Example:
                // devices [A,B,C] select {A} after opening a project and {C} after a device-list
                // change. An empty list gives an empty selection.
                SelectedDevices = _isLoadedFromProject
                    ? _devicesWithoutGroup.Any()
                        ? new ObservableCollection<DeviceViewModel> {_devicesWithoutGroup.First()}
                        : new ObservableCollection<DeviceViewModel>()
                    : _devicesWithoutGroup.Any()
                        ? new ObservableCollection<DeviceViewModel> {_devicesWithoutGroup.Last()}
                        : new ObservableCollection<DeviceViewModel>();


                // Both notifications are raised after the backing field and the selection are
                // updated, so bindings read the new list and the new selection together.
                this.RaisePropertyChanged(vm => vm.SelectedDevices);
                this.RaisePropertyChanged(vm => vm.DevicesWithoutGroup);
            }
        }

        /// <summary>
        /// True when the project's last change time is later than the time recorded in the shared
        /// tracker. Example: tracker 10:00 and project 10:05 gives true. The Model setter and
        /// OnModelProjectChanged reset the tracker so a freshly loaded project reads as unchanged.
        /// </summary>
        public virtual bool IsChanged => _projectModificationTracker.LastProjectChangesTime < _project.LastChagnesTime;
        /// <summary>
        /// Subscribes to or unsubscribes from the static EventsAttached.ApplicationClosing event.
        /// The equality guard keeps a repeated true from adding OnWindowClosing twice. While
        /// subscribed, the static event keeps a reference to this view model.
        /// </summary>
        public virtual bool WindowClosingHandle
        {
            get => _windowClosingHandle;
            set
            {
                if (_windowClosingHandle == value)
                {
                    return;
                }

                if (value)
                {
                    EventsAttached.ApplicationClosing += OnWindowClosing;
                }
                else
                {
                    EventsAttached.ApplicationClosing -= OnWindowClosing;
                }

                _windowClosingHandle = value;
            }
        }

        /// <summary>
        /// Same pattern as WindowClosingHandle, for the static ResizeAttached.ApplicationResize
        /// event that drives OnResize.
        /// </summary>
        public virtual bool WindowResizeHandle
        {
            get => _windowResizeHandle;
            set
            {
                if (_windowResizeHandle == value)
                {
                    return;
                }

                if (value)
                {
                    ResizeAttached.ApplicationResize += OnResize;
                }
                else
                {
                    ResizeAttached.ApplicationResize -= OnResize;
                }

                _windowResizeHandle = value;
            }
        }

        /// <summary>
        /// Forwards the main window's size, position and state to the graphics utility process. It
        /// does nothing unless the service exists and is enabled, started and connected.
        /// </summary>
        private void OnResize(object sender, SizeChangedEventArgs e)
        {
            if (GraphicsUtilityCommunicationService == null)
            {
                return;
            }

            if (!GraphicsUtilityCommunicationService.IsEnabled() ||
                !GraphicsUtilityCommunicationService.IsStarted() ||
                !GraphicsUtilityCommunicationService.IsConnected())
            {
                return;
            }
            
            // Only a Window as event source is handled. Resize events from other elements are
            // ignored.
            var window = e.Source as Window;
            if (window == null)
            {
                return;
            }

            var windowState = window?.WindowState;
            if (windowState == null)
            {
                return;
            }
            
            // True only on a move away from Maximized. Previous Maximized and now Normal or
            // Minimized gives true. Previous Normal and now Minimized gives false. Previous and
            // current both Maximized gives false.
            bool isMinimized = _previousWindowState == WindowState.Maximized &&
                               windowState != WindowState.Maximized;
            // The state is stored after the comparison, so the next event is compared with this
            // one.
            _previousWindowState = windowState.Value;

            // The casts truncate the double geometry, e.g. a width of 1280.6 becomes 1280. The
            // window state is sent as the integer value of the WindowState enum.
            var changeWindowSizeModel = new ChangeWindowSizeModel(
                width: (int)window.Width, 
                height: (int)window.Height,
                top: (int)window.Top, 
                left: (int)window.Left,
                windowState: (int)window.WindowState,
                isMinimized);
            GraphicsUtilityCommunicationService.SendMessage(changeWindowSizeModel);
        }

        public virtual bool DeviceSelectionVisibility { get; set; }

        /// <summary>
        /// Starts true so the empty-project hint shows before any device list has been built.
        /// </summary>
        public virtual bool EmptyProjectTooltipVisibility { get; set; } = true;

        /// <summary>
        /// Each service property resolves from the container on every access and caches nothing.
        /// The named IDialogService properties select a specific registration by key.
        /// </summary>
        public INotificationService NotificationService => ServiceContainer.GetService<INotificationService>();
        public ICustomMessageBoxService MessageBoxExService => ServiceContainer.GetService<ICustomMessageBoxService>();
        public IMessageBoxService MessageBoxService => ServiceContainer.GetService<IMessageBoxService>();
        public IOpenFileDialogService OpenFileDialogService => ServiceContainer.GetService<IOpenFileDialogService>();
        public ISaveFileDialogService SaveFileDialogService => ServiceContainer.GetService<ISaveFileDialogService>();
        public IDialogService DialogService => ServiceContainer.GetService<IDialogService>("AutoSizeDialogService");
        public IDialogService FirmwareDownloadDialogService => ServiceContainer.GetService<IDialogService>("FirmwareDownloadDialogService");
        public IDialogService FirmwareUpdateDialogService => ServiceContainer.GetService<IDialogService>("FirmwareUpdateDialogService");
        public IDialogService SnifferDialogService => ServiceContainer.GetService<IDialogService>("SnifferDialogService");
        public IDialogService DeviceUserNameService => ServiceContainer.GetService<IDialogService>("DeviceUserNameService");
        public IDialogService AddDevicesDialogService => ServiceContainer.GetService<IDialogService>("AddDevicesDialogService");
        public IDialogService ReplaceComDialogService => ServiceContainer.GetService<IDialogService>("ReplaceComDialogService");
        public IDialogService SettingsDialogService => ServiceContainer.GetService<IDialogService>("SettingsDialogService");
        public IDialogService ConfigureArchiveService => ServiceContainer.GetService<IDialogService>("ConfigureArchiveService");
        /// <summary>
        /// DevExpress POCO replaces this getter in the generated subclass with a lookup of
        /// IDispatcherService from the service container. The null body is not what callers
        /// receive.
        /// </summary>
        [ServiceProperty]
        public virtual IDispatcherService DispatcherService => null;

        #endregion

        /// <summary>
        /// MEF sets this after the constructor has run. The setter depends on the button view
        /// models created there, e.g. _pasteDeviceButtonViewModel. Inside the setter, the watch
        /// view model must exist before the tree factory, which takes its AddParameterAction. The
        /// tree module and the factory must both exist before UpdateDevicesPlugins converts the
        /// devices.
        /// </summary>
        [Import]
        public MainApplicationModel Model
        {
            get => _model;
            set
            {
                _model = value;
                _model.ProjectChanged += OnModelProjectChanged;
                _project = _model.Project;
                _project.DevicesChanged += OnProjectDevicesChanged;
                // The first plugin factory serves as the tree view module for every device.
                // First() throws InvalidOperationException if the sequence is empty.
                _treeViewModule = _model.PluginsFactories.First();
                // Created through ViewModelSource so it gets POCO behaviour. ShowWatchWindow is
                // passed as its callback for opening the watch window.
                _watchViewModel = ViewModelSource.Create(() => new WatchViewModel(_model.Watch, ShowWatchWindow));



                _clipboardViewModel = ClipboardViewModel.Create(this, new DevicePasteHelperFactory());
                _readWriteTreeNodesViewModel = ReadWriteTreeNodesViewModel.Create(this);
                _expandCollapseTreeNodesViewModels = ExpandCollapseTreeNodesViewModel.Create(this);

                ((ISupportParentViewModel)_watchViewModel).ParentViewModel = this;

                // The tree factory built here is shared by every device view model and by
                // SetViewForMultipleDevices.
                _treeFactory = new TreeViewModelsFactory(new TypableValueFactory(), _watchViewModel.AddParameterAction, _clipboardViewModel, _readWriteTreeNodesViewModel, _expandCollapseTreeNodesViewModels, null, GraphicsUtilityCommunicationService);
                // Links the paste button to the clipboard instance that the tree factory also
                // uses.
                _pasteDeviceButtonViewModel.AddClipboardReference(_clipboardViewModel.Clipboard);

                // _isLoadedFromProject is still false here, so the DevicesWithoutGroup setter
                // selects the last device.
                UpdateDevicesPlugins();
                // Task.Run moves the loop off the caller's thread, but each online check is
                // marshalled back to the UI dispatcher. ContinueWith without options runs the
                // firmware continuation once the task finishes, whether it succeeded or faulted.
                Task.Run(CheckOnlineStatusDispatcher).ContinueWith(UpdateAvailableFirmware);

                // Aligns the tracker with the freshly loaded project so IsChanged starts false.
                _projectModificationTracker.LastProjectChangesTime = _project.LastChagnesTime;
            }
        }

        /// <summary>
        /// Starts as an empty collection, so Count and Any calls before the first device load do
        /// not see null.
        /// </summary>
        public virtual ObservableCollection<DeviceViewModel> SelectedDevices { get; set; } = new ObservableCollection<DeviceViewModel>();

        #region Plagins

        /// <summary>
        /// A field initializer, so it runs before the constructor body that checks IsEnabled and
        /// IsStarted.
        /// </summary>
        public IGraphicsUtilityCommunicationService GraphicsUtilityCommunicationService = new GraphicsUtilityCommunicationService();

        //Список кнопок, которые изменяют свою доступность при изменении выбора
        private readonly List<MenuButtonViewModel> _buttonsIsEnabledChangeable = new List<MenuButtonViewModel>();
        /// <summary>
        /// Exposes the watch view model created in the Model setter. It is null until Model has
        /// been set.
        /// </summary>
        public WatchViewModel WatchVm => _watchViewModel;

        #endregion

        #region Updater

        //Список пакетов для обновления ПО
        public List<IPackage> PackagesToDownload = new List<IPackage>();
        /// <summary>
        /// DevicesToDownload and PackagesToDownload build up across repeated
        /// CheckForFirmwareUpdates runs. OpenProject clears them, and the pruning step drops
        /// entries for devices that are no longer in the project.
        /// </summary>
        public List<DeviceViewModel> DevicesToDownload = new List<DeviceViewModel>();
        /// <summary>
        /// Filled by CheckForDownloadedFirmware with devices reporting IsNewFirmwareAvailable.
        /// ExcludeUpdatedDevice removes single entries after an update.
        /// </summary>
        private List<DeviceViewModel> _devicesToUpdate = new List<DeviceViewModel>();

        #endregion
        
        /// <summary>
        /// Runs before MEF sets Model, so nothing here may use _model or _project. All save, check
        /// and restart services share one ProjectModificationTracker. The button view models are
        /// created once and reused in several toolbar lists and in every device context menu.
        /// </summary>
        public MainWindowViewModel()
        {
            WindowClosingHandle = true;
            WindowResizeHandle = true;

            // This single tracker instance is read by IsChanged and passed to the save and restart
            // services, so a save recorded by one is seen by all.
            _projectModificationTracker = new ProjectModificationTracker();
            // The same save service backs the Save and Save As buttons and the check-for-changes
            // service used before closing, creating and opening projects.
            var saveProjectService = new SaveProjectService(this, _projectModificationTracker);
            _checkProjectForChangesService = new CheckProjectForChangesService(this, saveProjectService);
            _searchDeviceConfigurationService = new SearchDeviceConfigurationService();
            var restartApplicationService = new RestartApplicationService(this, _projectModificationTracker, _checkProjectForChangesService);
            _firmwareUpdateContentFactory = new FirmwareUpdateContentFactory(_searchDeviceConfigurationService);

            _updaterVm = new UpdaterViewModel(this);
            _firmwareUpdatesCheckerViewModel = FirmwareUpdatesCheckerViewModel.Create(this);
            _firmwareDownloaderViewModel = FirmwareDownloaderViewModel.Create(this, _firmwareUpdateContentFactory);

            _adjustmentVm = new AdjustmentViewModel(this);

            #region ToolBar

            _saveButtonViewModel = SaveButtonViewModel.Create(this, saveProjectService);
            _saveAsButtonViewModel = SaveAsButtonViewModel.Create(this, saveProjectService);
            _settingsButtonViewModel = SettingsButtonViewModel.Create(this, restartApplicationService);
            _aboutButtonViewModel = AboutButtonViewModel.Create();
            _helpButtonViewModel = HelpButtonViewModel.Create(this);
            _updateApplicationButtonViewModel = UpdateApplicationButtonViewModel.Create(this, _checkProjectForChangesService, _updaterVm);
            _newButtonViewModel = NewButtonViewModel.Create(this, _checkProjectForChangesService);

            // OpenProject is handed over as a callback, so the open button hands the chosen path
            // back to this class.
            _openButtonViewModel = OpenButtonViewModel.Create(this, _checkProjectForChangesService, OpenProject); 
            // Several button instances appear in more than one list, e.g. Help, About and Update
            // in both the file and page header lists. Their enabled state and commands are
            // therefore shared everywhere they appear.
            ToolbarFileItems = new ObservableCollection<MenuButtonViewModel>
            {
                _newButtonViewModel.Button,
                _openButtonViewModel.Button,
                _saveButtonViewModel.Button,
                _saveAsButtonViewModel.Button,
                _settingsButtonViewModel.Button,
                _helpButtonViewModel.Button,
                _aboutButtonViewModel.Button,
                _updateApplicationButtonViewModel.Button
            };
            ToolbarPageHeaderItems = new ObservableCollection<MenuButtonViewModel>
            {
                _helpButtonViewModel.Button,
                _aboutButtonViewModel.Button,
                _updateApplicationButtonViewModel.Button
            };

            ToolbarQuickItems = new ObservableCollection<MenuButtonViewModel>
            {
                _newButtonViewModel.Button,
                _openButtonViewModel.Button,
                _saveButtonViewModel.Button,
                _saveAsButtonViewModel.Button,
            };

            // Copy, paste and replace are not placed in any toolbar list below. They are reached
            // through the per-device context menu built in ConvertDevicesToViewModel.
            _addDeviceButtonViewModel = AddDeviceButtonViewModel.Create(this);
            _deleteDeviceButtonViewModel = DeleteDeviceButtonViewModel.Create(this);
            _copyDeviceButtonViewModel = CopyDeviceButtonViewModel.Create(this);
            _pasteDeviceButtonViewModel = PasteDeviceButtonViewModel.Create(this);
            _ipDestributionButtonViewModel = IpDestributionButtonViewModel.Create(this);
            _replaceDeviceButtonViewModel = ReplaceDeviceButtonViewModel.Create(this);
            ToolbarDeviceItems = new ObservableCollection<MenuButtonViewModel>
            {
                _addDeviceButtonViewModel.Button,
                _deleteDeviceButtonViewModel.Button,
                _ipDestributionButtonViewModel.Button

            };

            // The watch-window-device, update-parameters-tree and set-user-name buttons created
            // here appear only in the device context menu.
            _readDeviceButtonViewModel = ReadDeviceButtonViewModel.Create(this);
            _writeDeviceButtonViewModel = WriteDeviceButtonViewModel.Create(this);
            _factoryDefaultButtonViewModel = FactoryDefaultButtonViewModel.Create(this);
            _syncTimeButtonViewModel = SyncTimeButtonViewModel.Create(this);
            _watchWindowDeviceButtonViewModel = WatchWindowDeviceButtonViewModel.Create(this);
            _watchWindowMenuButtonViewModel = WatchWindowMenuButtonViewModel.Create(this);
            _chartButtonViewModel = ChartButtonViewModel.Create(this);
            _updateParametersTreeButtonViewModel = UpdateParametersTreeButtonViewModel.Create(this, new DeviceReplaceHelperFactory(_searchDeviceConfigurationService));
            _setDeviceUserNameButtonViewModel = SetDeviceUserNameButtonViewModel.Create(this);

            _archiveButtonViewModel = ArchiveButtonViewModel.Create(this);
            _configureArchiveButtonViewModel = ConfigureArchiveButtonViewModel.Create(this);
            _deviceInfoButtonViewModel = DeviceInfoButtonViewModel.Create(this);
            _firmwareUpdateButtonViewModel = FirmwareUpdateButtonViewModel.Create(this, _firmwareUpdateContentFactory);
            _rebootButtonViewModel = RebootButtonViewModel.Create(this);
            _deviceCommunicationButtonViewModel = DeviceCommunicationButtonViewModel.Create(this);
            _deviceAdjustmentButtonViewModel = DeviceAdjustmentButtonViewModel.Create(this);
            _universalGatewayButtonViewModel = UniversalGatewayButtonViewModel.Create(this);
            _snifferButtonViewModel = SnifferButtonViewModel.Create(this);
            // Built with a plain constructor rather than a Create factory like the neighbouring
            // buttons.
            _setPasswordButtonViewModel = new SetPasswordButtonViewModel(this);
            _firmwareAutoUpdateButtonViewModel = FirmwareAutoUpdateButtonViewModel.Create(this);
            _zeroAdjustmentButtonViewModel = ZeroAdjustmentButtonViewModel.Create(this);


            ToolbarCommunicationItems = new ObservableCollection<MenuButtonViewModel>
            {
                _readDeviceButtonViewModel.Button,
                _writeDeviceButtonViewModel.Button,
                _factoryDefaultButtonViewModel.Button,
                _watchWindowMenuButtonViewModel.Button,
                _chartButtonViewModel.Button
            };
            AdditionalToolbarDeviceItems = new ObservableCollection<MenuButtonViewModel>
            {
                _syncTimeButtonViewModel.Button,
                _setPasswordButtonViewModel.Button,
                _deviceAdjustmentButtonViewModel.Button
            };
            ArchiveToolbarItems = new ObservableCollection<MenuButtonViewModel>
            {
                _archiveButtonViewModel.Button,
                _configureArchiveButtonViewModel.Button
            };
            UniversalGatewayToolbarItems = new ObservableCollection<MenuButtonViewModel>
            {
                _universalGatewayButtonViewModel.Button,
                _snifferButtonViewModel.Button
            };
            ServicesDeviceItems = new ObservableCollection<MenuButtonViewModel>
            {
                _firmwareUpdateButtonViewModel.Button,
                _firmwareAutoUpdateButtonViewModel.Button,
                _rebootButtonViewModel.Button
            };
            InfoDeviceItems = new ObservableCollection<MenuButtonViewModel>
            {
                _deviceCommunicationButtonViewModel.Button,
                _deviceInfoButtonViewModel.Button,
                _zeroAdjustmentButtonViewModel.Button
            };

            #region Xaml Bindings
            
            // Seven ribbon groups with empty captions, in display order. Together they form a
            // single page titled by Resources.ProjectTxt inside a single uncaptioned category.
            MainGroups = new ObservableCollection<PageGroupViewModel>
            {
                new PageGroupViewModel(ToolbarDeviceItems,""),
                new PageGroupViewModel(ToolbarCommunicationItems,""),
                new PageGroupViewModel(AdditionalToolbarDeviceItems,""),
                new PageGroupViewModel(ArchiveToolbarItems,""),
                new PageGroupViewModel(UniversalGatewayToolbarItems,""),
                new PageGroupViewModel(ServicesDeviceItems,""),
                new PageGroupViewModel(InfoDeviceItems,""),

            };
            // The final true argument is passed through to PageViewModel as is.
            var mainPage = new PageViewModel(MainGroups, Resources.ProjectTxt, true);
            ToolBarMainPages = new ObservableCollection<PageViewModel>{mainPage};
            ToolBarPages = new ObservableCollection<CategoryViewModel>{new CategoryViewModel(ToolBarMainPages,"")};

            #endregion

            
            // These eleven buttons have RaiseCanExecuteChanged called on every
            // DeviceSelectionChangedMessage. A button left out of this list does not re-evaluate
            // its CanExecute state when the selection changes.
            _buttonsIsEnabledChangeable.AddRange(new[]
            {
                _deleteDeviceButtonViewModel.Button,
                _copyDeviceButtonViewModel.Button,
                _pasteDeviceButtonViewModel.Button,
                _writeDeviceButtonViewModel.Button,
                _readDeviceButtonViewModel.Button,
                _syncTimeButtonViewModel.Button,
                _watchWindowMenuButtonViewModel.Button,
                _firmwareUpdateButtonViewModel.Button,
                _setPasswordButtonViewModel.Button,
                _universalGatewayButtonViewModel.Button,
                _snifferButtonViewModel.Button,
            });

            // The OK button of the password popup tries DevicePassword on every locked selected
            // device.
            PopupOkCommand = new DelegateCommand( UnlockDevices);
            // Clears the selection, which runs OnSelectedDevicesChanged and closes the password
            // popup because no locked device remains selected.
            PopupCancelCommand = new DelegateCommand(() => 
            {
                SelectedDevices = new ObservableCollection<DeviceViewModel>();
                this.RaisePropertyChanged(vm => vm.SelectedDevices);
            });
            // The selection is cleared only if a selected device is still locked. Closing the
            // popup after a successful unlock keeps the selection.
            PopupClosedCommand = new DelegateCommand(() =>
            {
                if (SelectedDevices != null)
                {
                    if (SelectedDevices.Any(dev => dev.IsLocked))
                    {
                        SelectedDevices = new ObservableCollection<DeviceViewModel>();
                        this.RaisePropertyChanged(vm => vm.SelectedDevices);
                    }
                }
            });

            // The popup is closed first, then the resolution chosen by the radio flags runs.
            ConflictPopupOkCommand = new AsyncCommand(async () =>
            {

                IsConflictPopupOpen = false;
                await ConflictResolutionProcess();

            });
            ConflictPopupCancelCommand = new DelegateCommand(() => 
            {
                IsConflictPopupOpen = false;
            });
            ConflictPopupClosedCommand = new DelegateCommand(() =>
            {
                IsConflictPopupOpen = false;
            });
            
            // Both handlers are registered on the shared default messenger. The selection message
            // is also sent by this class itself.
            Messenger.Default.Register<DeviceSelectionChangedMessage>(this, OnSelectionChanged);
            Messenger.Default.Register<DeviceMouseClickMessage>(this, OnDeviceItemClick);

            // Starts the update check at construction, before any project or devices are loaded.
            _firmwareUpdatesCheckerViewModel.CheckForUpdates();

            // The graphics utility is started only when it is enabled and not already running.
            if (GraphicsUtilityCommunicationService.IsEnabled() && !GraphicsUtilityCommunicationService.IsStarted())
            {
                GraphicsUtilityCommunicationService.Start(); 
            }

            #endregion
        }

        /// <summary>
        /// Unsubscribes, pauses the watch and drops the window reference, so the next
        /// ShowWatchWindow creates a fresh window.
        /// </summary>
        private void WatchOnClosed(object? sender, EventArgs eventArgs)
        {
            _watch.Closed -= WatchOnClosed;
            _model.Watch.PauseWatch();
            _watch = null;
        }

        /// <summary>
        /// With an empty watch list, AddAllOperativeToWatch fills it and calls back into this
        /// method. Trace: no watchables and one selected device with operative parameters. The
        /// inner call creates, shows and starts the window. The outer call then finds _watch set
        /// and only activates it. If nothing could be added, the outer call opens an empty window.
        /// </summary>
        public void ShowWatchWindow()
        {
            if (!Model.Watch.CurrentWatchables.Any())
            {
                AddAllOperativeToWatch();
            }
            // A null _watch means no window is open, because WatchOnClosed resets it.
            if (_watch == null)
            {
                _watch = new WatchWindow(_model.Watch.WatchView);
                _watch.Closed += WatchOnClosed;
                _watch.Show();
                _model.Watch.StartWatch();
            }
            else
            {
                // Brings an existing window to the front and restores it from the minimized or
                // maximized state.
                _watch.Activate();
                _watch.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Adds each selected device's parameters that are operative and have communication
        /// parameters. Devices with none are skipped. The window is opened only if the watch list
        /// ends up non-empty.
        /// </summary>
        private void AddAllOperativeToWatch()
        {
            foreach (var device in SelectedDevices)
            {
                // ToList evaluates the filter once, so the following Any check and AddParameters
                // see the same set.
                var parameters = device.Device.AllDeviceParameters
                    .Where(par => par.IsOperative && par.CommunicationParameters != null).ToList();
                if (!parameters.Any())
                {
                    continue;
                }
                _watchViewModel.AddParameters(parameters, device.Device);
            }
            // Reopens through ShowWatchWindow, whose first check is now false because the list is
            // no longer empty, so it does not recurse again.
            if (Model.Watch.CurrentWatchables.Any())
            {
                ShowWatchWindow();
            }
        }

        /// <summary>
        /// Реакция на изменение выбора из Менеджера
        /// </summary>
        private void OnSelectionChanged(DeviceSelectionChangedMessage message)
        {
            // Any selection change closes the conflict popup. OnDeviceItemClick reopens it when
            // the clicked device is conflicted.
            IsConflictPopupOpen = false;
            foreach (var button in _buttonsIsEnabledChangeable)
            {
                button.Command.RaiseCanExecuteChanged();
            }
        }

        private void OnDeviceItemClick(DeviceMouseClickMessage message)
        {
            // && binds tighter than ?:, so this reads (clicked device conflicted && exactly one
            // selected) ? all selected conflicted : false. Example: a conflicted device clicked
            // while two devices are selected gives false and no popup.
            var isConflict = message.Device.IsConflicted && SelectedDevices.Count() == 1 ? SelectedDevices.All(e => e.IsConflicted): false;

            if (isConflict)
            {
                // The device's identity hash is looked up across the device configurations of
                // every available communication, and the first match is used.
                var hash = message.Device.Device.DeviceCommunication.IdentityHash;

                var newDevCfg = _model.Communications
                    .SelectMany(e => e.DeviceConfigurations)
                    .FirstOrDefault(c => (c.IdentityHash == hash));

                // A missing configuration and a configuration without a name both show the
                // not-found text. Otherwise the text is "name, Version: x".
                if (newDevCfg?.Name == null)
                {
                    ConflictDeviceName = Resources.ConflictConfigurationNotFoundPopupText;
                }
                else
                {
                    ConflictDeviceName = newDevCfg.Name + ", " + Resources.VersionTxt + @": " + newDevCfg.Version;
                }

                // Based only on whether a configuration object was found, so a match with a null
                // Name counts as found while still showing the not-found text.
                IsConflictDeviceCfgFound = newDevCfg != null;

                if (!IsConflictDeviceCfgFound)
                {
                    JalmenexLogging.LogWarnMessage(typeof(MainWindowViewModel), "OnDeviceItemClick", "IdentityHash: " + hash, Resources.ConflictConfigurationNotFoundText, "");
                }

                // Opening the popup goes through the setter, which resets the radio choice to
                // flashing and refreshes the name and found flag.
                IsConflictPopupOpen = true;
            }
        }

        /// <summary>
        /// Creates the DevExpress ServiceContainer on first access with this view model as owner,
        /// which satisfies ISupportServices. Later accesses reuse it.
        /// </summary>
        public IServiceContainer ServiceContainer => _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));
        /// <summary>
        /// A device-list change on the same project rebuilds every DeviceViewModel. Clearing
        /// _isLoadedFromProject makes the setter select the last device. The firmware checks then
        /// rerun without being awaited.
        /// </summary>
        private void OnProjectDevicesChanged(object? sender, EventArgs eventArgs)
        {
            _isLoadedFromProject = false;
            UpdateDevicesPlugins();
            UpdateAvailableFirmware();
        }
        /// <summary>
        /// async void, so the try/catch keeps exceptions from escaping the event handler. The
        /// DevicesChanged subscription is moved from the old project to the new one, so the old
        /// project no longer triggers rebuilds here.
        /// </summary>
        private async void OnModelProjectChanged(object? sender, EventArgs eventArgs)
        {
            try
            {
                // This uses the stored _project, not _model.Project, because the model already
                // refers to the new project at this point.
                _project.DevicesChanged -= OnProjectDevicesChanged;
                _project = _model.Project;
                _project.DevicesChanged += OnProjectDevicesChanged;
                _isLoadedFromProject = true;
                UpdateDevicesPlugins();
                _watchViewModel.Clear();
                _projectModificationTracker.LastProjectChangesTime = _project.LastChagnesTime;
                // Awaited, so every device's online status is known before the firmware checks
                // start.
                await CheckOnlineStatusAsync();
                UpdateAvailableFirmware();
            }
            catch (Exception e)
            {
                JalmenexLogging.LogErrorException(typeof(MainWindowViewModel), "OnModelProjectChanged", "", e, "");
            }
        }

        #region Firmware Download

        public FirmwareUpdatesCheckerViewModel FirmwareUpdatesChecker => _firmwareUpdatesCheckerViewModel;

        public FirmwareDownloaderViewModel FirmwareDownloader => _firmwareDownloaderViewModel;

        #endregion

        public Window? Watch => _watch;

        public AdjustmentViewModel Adjustment => _adjustmentVm;

        #region Private Methods

        /// <summary>
        /// Rebuilds _devicesToUpdate from scratch, one device at a time, with awaited checks. When
        /// the saved CurrentCulture setting equals "uk", it returns without changing the list.
        /// </summary>
        private async Task CheckForDownloadedFirmware()
        {
            // Same early return as in CheckForFirmwareUpdates, based on the stored setting rather
            // than on the current thread culture.
            if (Properties.Settings.Default.CurrentCulture == @"uk")
            {
                return;
            }
            _devicesToUpdate.Clear();
            foreach (var device in DevicesWithoutGroup)
            {
                // A device Id already in the list is not checked again. This deduplicates view
                // models that share one Device.Id.
                if (_devicesToUpdate.All(devicevm => devicevm.Device.Id != device.Device.Id))
                {
                    await device.CheckForFirmwareUpdates();
                    if (device.IsNewFirmwareAvailable)
                    {
                        _devicesToUpdate.Add(device);
                    }
                }
            }
        }

        /// <summary>
        /// Finds devices needing a firmware download and records each package once, by package Id.
        /// Example: A and B both need package P. On the first run both devices are added, P is
        /// added once and the notification shows. On the next run both devices are already listed,
        /// no new package appears, and no notification shows.
        /// </summary>
        private async Task CheckForFirmwareUpdates()
        {
            if (Properties.Settings.Default.CurrentCulture == @"uk")
            {
                return;
            }
            var newPackagesToDownload = new List<IPackage>();

            // Entries for devices removed from the project are pruned first, so the loop and the
            // notification work on current devices only.
            ExсludeDeletedDevices();            
            foreach (var device in DevicesWithoutGroup)
            {
                // Awaited for every device, even those already listed, although the result is used
                // only for new ones.
                var isNeedToDownload = await device.IsNeedToDownloadFirmware();

                // Devices are matched by Device.Id, not by view model reference, because each
                // device-list change rebuilds the view model instances.
                if (DevicesToDownload.All(devicevm => devicevm.Device.Id != device.Device.Id))
                {
                    if (isNeedToDownload)
                    {
                        DevicesToDownload.Add(device);

                        // A package already recorded for another device is not added again, and it
                        // does not count as new for the notification.
                        if (PackagesToDownload.All(package => package.Id != device.PackageToDownload.Id))
                        {
                            PackagesToDownload.Add(device.PackageToDownload);
                            newPackagesToDownload.Add(device.PackageToDownload);
                        }
                    }                                       
                }
                else
                {
                    // For a device that is already listed, the package is copied from the stored
                    // entry. This is often an older view model for the same Id, so the new
                    // instance gets the same package. It becomes null if that entry has none.
                    device.PackageToDownload = DevicesToDownload.FirstOrDefault(devicevm => devicevm.Device.Id == device.Device.Id)?.PackageToDownload;
                }
            }
            // The notification appears only when this run found at least one package not recorded
            // before and the IsNeedToShowUpdateNotification setting allows it. It then lists all
            // recorded devices and packages, not only the new ones.
            if (newPackagesToDownload.Any() && Properties.Settings.Default.IsNeedToShowUpdateNotification)
            {
                _firmwareUpdatesCheckerViewModel.ShowNotification(DevicesToDownload, PackagesToDownload);
            }
        }

        /// <summary>
        /// Matches by Device.Id. If there is no match, FirstOrDefault gives null and
        /// List.Remove(null) returns false without throwing.
        /// </summary>
        public void ExcludeUpdatedDevice(DeviceViewModel updatedDevice)
        {
            var updatedVmDevice = _devicesToUpdate.FirstOrDefault(deviceViewModel => updatedDevice.Device.Id == deviceViewModel.Device.Id);
            _devicesToUpdate.Remove(updatedVmDevice);
        }
        /// <summary>
        /// Checks only that the service exists and is connected. Enabled and started are not tested
        /// here.
        /// </summary>
        public bool IsChartStarted()
        {
            return GraphicsUtilityCommunicationService != null && GraphicsUtilityCommunicationService.IsConnected();
        }
        /// <summary>
        /// Keeps the firmware lists consistent with the device list. Example: DevicesToDownload
        /// [A(P1), B(P2)] with B deleted becomes [A], and PackagesToDownload [P1, P2] becomes [P1]
        /// because no remaining device refers to P2.
        /// </summary>
        private void ExсludeDeletedDevices()
        {
            // Each list is replaced with a new List instance, so code holding the previous public
            // list objects does not see the pruned contents.
            var exсluded = DevicesToDownload.Where(deviceViewModel => DevicesWithoutGroup.All(devicevm => devicevm.Device.Id != deviceViewModel.Device.Id)).ToList();
            DevicesToDownload = DevicesToDownload.Except(exсluded).ToList();

            exсluded = _devicesToUpdate.Where(deviceViewModel => DevicesWithoutGroup.All(devicevm => devicevm.Device.Id != deviceViewModel.Device.Id)).ToList();
            _devicesToUpdate = _devicesToUpdate.Except(exсluded).ToList();

            // A package is dropped when no remaining device in DevicesToDownload has a
            // PackageToDownload with the same Id.
            var newPackages = PackagesToDownload.Where(package => DevicesToDownload.All(devicevm => devicevm.PackageToDownload?.Id != package.Id)).ToList();
            PackagesToDownload = PackagesToDownload.Except(newPackages).ToList();
        }

        /// <summary>
        /// Checks devices one after another, on the caller's context. OnModelProjectChanged awaits
        /// it before running the firmware checks.
        /// </summary>
        private async Task CheckOnlineStatusAsync()
        {
            foreach (var device in DevicesWithoutGroup)
            {
                await device.CheckIsOnline();
            }
        }

        /// <summary>
        /// Used from Task.Run in the Model setter. Dispatcher.Invoke runs the async lambda on the
        /// UI thread and returns its Task, and awaiting that Task waits for each device's check to
        /// complete before the next device starts.
        /// </summary>
        private async Task CheckOnlineStatusDispatcher()
        {
            foreach (var device in DevicesWithoutGroup)
            {
                // The returned online status is discarded. The loop only needs the check to
                // finish.
                await Application.Current.Dispatcher.Invoke(async() =>
                {
                    return await device.CheckIsOnline();
                });
            }
        }

        /// <summary>
        /// Builds new view models for every device in the current project and assigns them through
        /// the private setter. This also resets the selection according to _isLoadedFromProject.
        /// </summary>
        private void UpdateDevicesPlugins()
        {
            var viewModels = new List<DeviceViewModel>();

            viewModels.AddRange(ConvertDevicesToViewModel(_project.Devices));

            DevicesWithoutGroup = new ObservableCollection<DeviceViewModel>(viewModels);
        }

        /// <summary>
        /// Continuation overload for ContinueWith. The antecedent task t is not inspected. Both
        /// checks are pushed to the UI dispatcher because the continuation runs on a thread pool
        /// thread, and the downloaded-firmware check completes before the update check starts.
        /// </summary>
        private async void UpdateAvailableFirmware(Task t)
        {
            await Application.Current.Dispatcher.Invoke(async() =>
            {
                await CheckForDownloadedFirmware();
            });
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                await CheckForFirmwareUpdates();
            });
        }

        /// <summary>
        /// Overload for callers already on the UI thread, such as the project event handlers. Being
        /// async void, its callers cannot await it.
        /// </summary>
        private async void UpdateAvailableFirmware()
        {
            await CheckForDownloadedFirmware();
            await CheckForFirmwareUpdates();
        }
        

        /// <summary>
        /// Every device created in this call shares one context menu of eight button groups. Each
        /// device gets its own empty advanced-settings list and its own tree view from the module,
        /// and its parent view model is set to this.
        /// </summary>
        private List<DeviceViewModel> ConvertDevicesToViewModel(IEnumerable<Device> devices)
        {
            // One contextMenu instance is passed to all DeviceViewModels. Changing a group affects
            // the menu of every device from this call.
            var contextMenu = new List<List<MenuButtonViewModel>>
            {
                new List<MenuButtonViewModel>
                {
                    _readDeviceButtonViewModel.Button,
                    _writeDeviceButtonViewModel.Button
                },
                new List<MenuButtonViewModel>
                {
                    _copyDeviceButtonViewModel.Button,
                    _pasteDeviceButtonViewModel.Button
                },
                new List<MenuButtonViewModel>
                {
                    _updateParametersTreeButtonViewModel.Button,
                    _setDeviceUserNameButtonViewModel.Button
                },
                new List<MenuButtonViewModel>
                {
                    _factoryDefaultButtonViewModel.Button,
                    _watchWindowDeviceButtonViewModel.Button
                },
                new List<MenuButtonViewModel>
                {
                    _deleteDeviceButtonViewModel.Button,
                    _replaceDeviceButtonViewModel.Button
                },
                new List<MenuButtonViewModel>
                {
                    _syncTimeButtonViewModel.Button,
                    _setPasswordButtonViewModel.Button,
                    _deviceAdjustmentButtonViewModel.Button,
                    _archiveButtonViewModel.Button,
                    _universalGatewayButtonViewModel.Button,
                    _snifferButtonViewModel.Button,

                },
                new List<MenuButtonViewModel>
                {
                    _firmwareUpdateButtonViewModel.Button,
                    _rebootButtonViewModel.Button,
                },
                new List<MenuButtonViewModel>
                {
                    _deviceCommunicationButtonViewModel.Button,
                    _deviceInfoButtonViewModel.Button
                }
            };

            
            // ToList materialises the view models once. Without it the deferred Select would
            // create new DeviceViewModels on each enumeration, and the parent assignment below
            // would apply to instances that are not returned.
            var devicesViewModels = devices.Select(device =>  new
            {
                Device = device,
                AdvancedSettings = new List<MenuButtonViewModel>()
            })
            .Select(g => ViewModelSource.Create(() => new DeviceViewModel(g.Device, _treeViewModule.CreateView(), _treeFactory, contextMenu, g.AdvancedSettings)))
            .ToList();
            
            // Setting ParentViewModel lets each device view model reach this main view model
            // through the DevExpress parent mechanism.
            foreach (var vm in devicesViewModels)
            {
               ((ISupportParentViewModel)vm).ParentViewModel = this;
            }
            
            return devicesViewModels;
        }

        /// <summary>
        /// Toolbar and ribbon collections bound from XAML. All except ToolBarPages are assigned
        /// once in the constructor.
        /// </summary>
        public ObservableCollection<CategoryViewModel> ToolBarPages { get; private set; }
        public ObservableCollection<PageViewModel> ToolBarMainPages { get; }
        private ObservableCollection<PageGroupViewModel> MainGroups { get; }
        
        /// <summary>
        /// Each list holds button instances shared with other lists and with the device context
        /// menus.
        /// </summary>
        public ObservableCollection<MenuButtonViewModel> ToolbarFileItems { get; }
        public ObservableCollection<MenuButtonViewModel> ToolbarQuickItems { get; }
        public ObservableCollection<MenuButtonViewModel> ToolbarPageHeaderItems { get; }
        public ObservableCollection<MenuButtonViewModel> ToolbarDeviceItems { get; }
        public ObservableCollection<MenuButtonViewModel> ToolbarCommunicationItems { get; }
        public ObservableCollection<MenuButtonViewModel> AdditionalToolbarDeviceItems { get; }
        public ObservableCollection<MenuButtonViewModel> ArchiveToolbarItems { get; }
        public ObservableCollection<MenuButtonViewModel> UniversalGatewayToolbarItems { get; }
        public ObservableCollection<MenuButtonViewModel> ServicesDeviceItems { get; }
        public ObservableCollection<MenuButtonViewModel> InfoDeviceItems { get; }
        #endregion

        /// <summary>
        /// Delegates to the updater view model created in the constructor.
        /// </summary>
        internal void StartUpdateRoutine()
        {
            _updaterVm.StartUpdateRoutine();
        }

        /// <summary>
        /// The firmware lists are cleared before the extension check, so even a rejected file
        /// empties them. The extension must exactly equal Resources.ProjectFileExtension using an
        /// ordinal string comparison, so an extension that differs only in letter case is rejected.
        /// </summary>
        private void OpenProject(string fullFileName)
        {
            DevicesToDownload.Clear();
            _devicesToUpdate.Clear();
            PackagesToDownload.Clear();
            // The rejection is shown as a notification, and the current project stays loaded.
            if (Path.GetExtension(fullFileName) != Resources.ProjectFileExtension)
            {
                var notification = new NotificationViewModel(Resources.OpenProjectErrorTitle,
                        string.Format(Resources.OpenFileWrongExtensionTxt, FenleLix.Brand.Properties.Resources.AppTitleMessage),
                        false);
                NotificationService.CreateCustomNotification(notification).ShowAsync();
                return;
            }

            try
            {
                _model.OpenProject(fullFileName);
                // A project in an older format still opens. The user only gets a notification.
                if (!_model.Project.IsUpToDateVersion)
                {
                    var notification = new NotificationViewModel(Resources.ProjectVersionMismatch, Resources.ProjectVersionMismatchNotification, false);
                    NotificationService.CreateCustomNotification(notification).ShowAsync();
                }
            }
            catch (Exception ex)
            {
                // Sends only the exception type and stack trace to analytics, not the message, and
                // does not await the send.
                AnalyticsFacade.Instance.SendExceptionInfoAsync(new Exception($"{ex.GetType()}{Environment.NewLine}{ex.StackTrace}"));
                JalmenexLogging.LogErrorException(typeof(MainWindowViewModel), "OpenProject", "", ex, "");
                // Any failure while opening shows the same wrong-extension text as a rejected
                // extension.
                var notification = new NotificationViewModel(Resources.OpenProjectErrorTitle,
                    string.Format(Resources.OpenFileWrongExtensionTxt, FenleLix.Brand.Properties.Resources.AppTitleMessage),
                    false);
                NotificationService.CreateCustomNotification(notification).ShowAsync();
            }
            // Raised after both success and failure, but not after the extension rejection, which
            // returns earlier.
            this.RaisePropertyChanged(vm => vm.WindowTitle);
        }
        
        /// <summary>
        /// Reopens the path stored in LastOpenProject, if any. The setting is cleared and saved
        /// before opening, so a project that fails to open is not tried again on the next Loaded.
        /// </summary>
        public void Loaded()
        {
            var reopenPath = Properties.Settings.Default.LastOpenProject;
            if (!string.IsNullOrEmpty(reopenPath))
            {
                Properties.Settings.Default.LastOpenProject = string.Empty;
                Properties.Settings.Default.Save();
                OpenProject(reopenPath);
            }
        }

        /// <summary>
        /// Asks for confirmation with No as the default button. It then removes each selected
        /// device from the project, the list and the watch, selects the first remaining device and
        /// tells the graphics utility which Ids were removed.
        /// </summary>
        public void DeleteSelectedDevices()
        {
            if (SelectedDevices == null
                || SelectedDevices.Count == 0)
            {
                return;
            }

            if (MessageBoxExService.Show(Resources.DeleteDevicesConfirmationTxt, Resources.DeleteDeviceTitleTxt, MessageButton.YesNo, MessageIcon.Question, MessageResult.No,
                    UIThemes.Icons32Pixel.Help.ToImageSource()) != MessageResult.Yes)
            {
                return;
            }

            // The Ids are collected before the loop into a HashSet, so duplicates collapse and the
            // message lists each device once.
            var devicesGuids = SelectedDevices.Select(d => d.Device.Id).ToHashSet();
            foreach (var device in SelectedDevices)
            {
                _model.Project.RemoveDevice(device.Device);
                // Items are removed from the ObservableCollection directly, not through the
                // setter, so the setter's selection logic does not run. The loop enumerates
                // SelectedDevices, a different collection, so removing from DevicesWithoutGroup
                // does not disturb it.
                DevicesWithoutGroup.Remove(device);
                _watchViewModel.RemoveDeviceParameters(device.Device);
            }

            // After deletion the first remaining device is selected, or nothing if the list is
            // empty.
            SelectedDevices = DevicesWithoutGroup.Any()
                ? new ObservableCollection<DeviceViewModel> { DevicesWithoutGroup.First() }
                : new ObservableCollection<DeviceViewModel>();

            // The removal message is sent only while the service is connected, enabled and
            // started. Otherwise the chart process is not told.
            if (GraphicsUtilityCommunicationService.IsConnected() &&
                GraphicsUtilityCommunicationService.IsEnabled() &&
                GraphicsUtilityCommunicationService.IsStarted())
            {
                var removeDevicesModel = new RemoveDevicesModel(devicesGuids);
                GraphicsUtilityCommunicationService.SendMessage(removeDevicesModel);
            }
        }

        /// <summary>
        /// Prepares the firmware wizard at the step matching the mode, awaiting that step before
        /// the dialog opens. Exceptions are logged, and the user sees no message.
        /// </summary>
        private async Task ShowUpdateFirmwareWindow(UpdateFirmwareMode mode)
        {
            try
            {
                var firmwareUpdaterViewModel = FirmwareUpdaterViewModel.Create(this);
                var firmwareUpdaterWizard = new FirmwareUpdaterWizard(firmwareUpdaterViewModel, _firmwareUpdateContentFactory);
                
                // The main menu starts at firmware selection. Any other mode, such as
                // ConflictResolution, starts at the conflict step.
                if (mode == UpdateFirmwareMode.MainMenuItem)
                {
                    await firmwareUpdaterWizard.MoveToFirmwareSelectionStep(SelectedDevices.ToList());
                }
                else
                {
                    await firmwareUpdaterWizard.MoveToConflictResolutionStep(SelectedDevices.ToList());
                }

                // Shown without extra commands, using the FirmwareUpdateDialogService
                // registration.
                FirmwareUpdateDialogService.ShowDialog(new List<UICommand>(), Resources.UploadFirmwareFullTitle, firmwareUpdaterViewModel);
            }
            catch (Exception ex)
            {
                JalmenexLogging.LogErrorException(typeof(MainWindowViewModel), "ShowUpdateFirmwareWindow", "", ex, "");
            }
        }

        /// <summary>
        /// The radio flags are checked in a fixed priority: flashing, then replace, then add. If
        /// none is set, nothing happens.
        /// </summary>
        private async Task ConflictResolutionProcess()
        {
            if (IsConflictResolutionByFlashing)
            {
                await ShowUpdateFirmwareWindow(UpdateFirmwareMode.ConflictResolution);
            }
            else if (IsConflictResolutionByReplace)
            {
                await ConflictResolutionByReplace();
            }
            else if (IsConflictResolutionByAdd)
            {
                await ConflictResolutionByAdd();
            }
        }

        /// <summary>
        /// Asks for confirmation with No as default, then replaces the first selected device with a
        /// wait cursor. The finally block restores the arrow cursor even when Replace throws.
        /// </summary>
        private async Task ConflictResolutionByReplace()
        {
            if (MessageBoxExService.Show(Resources.ConflictReplacementDeviceConfirmationText,
                    Resources.ConflictReplacementDeviceConfirmationTitle, MessageButton.YesNo, MessageIcon.Question, MessageResult.No,
                    UIThemes.Icons32Pixel.Help.ToImageSource()) !=
                MessageResult.Yes)
            {
                return;
            }

            try
            {
                // The cursor is set before any awaited work so it shows during the search.
                Mouse.SetCursor(Cursors.Wait);
                var devViewModel = SelectedDevices.First();
                var deviceReplaceVm = JalmenexDeviceReplaceViewModel.Create(this, _searchDeviceConfigurationService);
                // The empty string argument is passed through to Replace as is.
                await deviceReplaceVm.Replace(devViewModel, "");
                // Replace sets IsBusy and returns null without clearing it when nothing is found or a step fails.
                devViewModel.IsBusy = false;

            }
            finally
            {
                Mouse.SetCursor(Cursors.Arrow);
            }
        }

        /// <summary>
        /// Searches for a configuration matching the conflicted device and, if found, adds a new
        /// device built from it to the project. The old device is moved onto an offline
        /// communication and removed from the list and the watch. If nothing matches, it logs and
        /// shows a notification.
        /// </summary>
        private async Task ConflictResolutionByAdd()
        {
            DeviceViewModel deviceVm = null;
            try
            {
                Mouse.SetCursor(Cursors.Wait);
                deviceVm = SelectedDevices.First();
                // IsBusy is set back to false on the success path below and again when the method ends.
                deviceVm.IsBusy = true;
                // Receives the device view model and the model, and returns both a Device and a
                // communication. Both must be non-null for the add path to run.
                var deviceCommunicationData = await _searchDeviceConfigurationService.SearchDeviceConfiguration(deviceVm, _model);
                var dev = deviceCommunicationData.Device;
                var com = deviceCommunicationData.DeviceCommunication;
                if (dev != null && com != null)
                {
                    // The new communication comes from the found one. It reuses the channel
                    // derived from the conflicted device's communication and that device's online
                    // and offline images.
                    var newDevCom = com.UpdateCommunication(dev.DeviceCommunication, com.GetChannel(deviceVm.Device.DeviceCommunication),
                    deviceVm.Device.DeviceCommunication.OnlineImage, deviceVm.Device.DeviceCommunication.OfflineImage, "");

                    dev.DeviceCommunication = newDevCom;

                    var status = await dev.DeviceCommunication.CheckIsOnline();
                    // OnlineTreeMismatch counts as online but marks a conflict. Online gives
                    // online true and conflict false. OnlineTreeMismatch gives both true. Any
                    // other status gives both false.
                    dev.IsDeviceOnline = status == DeviceOnlineStatus.Online ||
                                         status == DeviceOnlineStatus.OnlineTreeMismatch;
                    dev.IsDeviceConflict = status == DeviceOnlineStatus.OnlineTreeMismatch;

                    // Parameters are read only from a device that answered online.
                    if (dev.IsDeviceOnline)
                    {
                        await dev.ReadParameters();
                    }

                    // The new device joins the project before the old one is moved offline below.
                    _model.Project.AddDevice(dev);

                    deviceVm.IsBusy = false;

                    // An MxDeviceCommunication is moved to the communication whose ProtocolName
                    // equals the ConfigurationProtocol_HDD_Title resource, on its first channel.
                    // Any other device goes to the first IOfflineCommunication. If no target
                    // exists, the old device keeps its communication.
                    if (deviceVm.Device.DeviceCommunication is MxDeviceCommunication)
                    {
                        var hddCom = _model.Communications.FirstOrDefault(c =>
                            string.Equals(c.ProtocolName, Resources.ConfigurationProtocol_HDD_Title));
                        if (hddCom != null)
                        {
                            var newHddCom = hddCom.UpdateCommunication(deviceVm.Device.DeviceCommunication,
                                hddCom.Channels.FirstOrDefault(),
                                deviceVm.Device.DeviceCommunication.OnlineImage,
                                deviceVm.Device.DeviceCommunication.OfflineImage,
                                "");

                            deviceVm.Device.DeviceCommunication = newHddCom;
                            deviceVm.Device.IsDeviceOnline = false;
                            deviceVm.Device.IsDeviceConflict = false;
                        }
                    }
                    else
                    {
                        // OfType filters the communications by interface, and the cast back to
                        // ICommunication is needed to call UpdateCommunication and Channels.
                        var offlineCom = _model.Communications.OfType<IOfflineCommunication>()
                            .FirstOrDefault();
                        if (offlineCom != null)
                        {
                            var newOfflineCom = ((ICommunication)offlineCom).UpdateCommunication(
                                deviceVm.Device.DeviceCommunication,
                                ((ICommunication)offlineCom).Channels.FirstOrDefault(),
                                deviceVm.Device.DeviceCommunication.OnlineImage,
                                deviceVm.Device.DeviceCommunication.OfflineImage,
                                "");

                            deviceVm.Device.DeviceCommunication = newOfflineCom;
                            deviceVm.Device.IsDeviceOnline = false;
                            deviceVm.Device.IsDeviceConflict = false;
                        }
                    }

                    // Only the old view model leaves the displayed list and the watch. The old
                    // Device object's communication and flags were updated above.
                    DevicesWithoutGroup.Remove(deviceVm);
                    _watchViewModel.RemoveDeviceParameters(deviceVm.Device);

                    // Selects the first remaining device, or none.
                    SelectedDevices = DevicesWithoutGroup.Any()
                        ? new ObservableCollection<DeviceViewModel> { DevicesWithoutGroup.First() }
                        : new ObservableCollection<DeviceViewModel>();

                    // Raises Address and AdditionalInfo on the newly selected device so its
                    // displayed values are read again.
                    SelectedDevices.First().RaisePropertyChanged(vm => vm.Address);
                    SelectedDevices.First().RaisePropertyChanged(vm => vm.AdditionalInfo);

                    // Returning here skips the not-found warning and notification below. The
                    // finally block still runs.
                    return;
                }

                // Reached when the search returns no device or no communication.
                JalmenexLogging.LogWarnMessage(typeof(MainWindowViewModel), "ConflictResolutionByReplace", "",
                                    Resources.ConflictConfigurationNotFoundText, "");
                var notification = new NotificationViewModel(Resources.ConflictResolutionErrorTitle,
                    Resources.ConflictConfigurationNotFoundText, false);
                NotificationService.CreateCustomNotification(notification).ShowAsync();
            }
            catch (Exception ex)
            {
                // Any exception in the search or the add steps is logged, and a notification with
                // an empty message is shown.
                JalmenexLogging.LogErrorException(typeof(MainWindowViewModel), "ConflictResolutionByReplace", "", ex, "");
                var notification = new NotificationViewModel(Resources.ConflictResolutionErrorTitle,
                    string.Empty, false);
                NotificationService.CreateCustomNotification(notification).ShowAsync();
            }
            finally
            {
                // Clears the busy flag on every exit path once a device was taken, including the
                // early return and exceptions.
                if (deviceVm != null)
                {
                    deviceVm.IsBusy = false;
                }
                Mouse.SetCursor(Cursors.Arrow);
            }
        }

        /// <summary>
        /// Invoked from OnWindowClosing only after the checks let the close go on.
        /// </summary>
        private event CancelEventHandler? ApplicationClosing;

        #region Chart

        /// <summary>
        /// Sends the graphics utility a position derived from the main window. For a normal window
        /// this is its bottom-right corner. Example: Left 100, Width 800, Top 50, Height 600 gives
        /// left 900 and top 650. For a maximized window it is half the size plus an offset: width
        /// 1920 and height 1040 give left 1040 and top 580.
        /// </summary>
        public void ActivateChart(object sender)
        {
            // With &&, this returns only when the service is both not enabled and not started. The
            // connection test follows separately.
            if (!GraphicsUtilityCommunicationService.IsEnabled() &&
                !GraphicsUtilityCommunicationService.IsStarted())
            {
                return;
            }

            if (!GraphicsUtilityCommunicationService.IsConnected())
            {
                return;
            }

            if (GraphicsUtilityCommunicationService == null)
            {
                return;
            }

            // Only a MainWindowView sender is positioned. Any other sender ends the call.
            if (!(sender is MainWindowView window))
            {
                return;
            }

            // The casts truncate each value separately before adding.
            int left = (int)window.Left + (int)window.Width;
            int top = (int)window.Top + (int)window.Height;

            // Maximized windows report their restored Left and Top, so the formula switches to a
            // size-based point.
            if (window.WindowState == WindowState.Maximized)
            {
                left = (int)(window.Width / 2) + 80;
                top = (int)(window.Height / 2) + 60;
            }

            var positionModel = new PositionModel(top, left);

            GraphicsUtilityCommunicationService.SendMessage(
                positionModel);
        }

        /// <summary>
        /// Sends the close-chart message when the service is enabled, started and connected.
        /// </summary>
        private void CloseChart()
        {
            if (!GraphicsUtilityCommunicationService.IsEnabled() ||
                !GraphicsUtilityCommunicationService.IsStarted() ||
                !GraphicsUtilityCommunicationService.IsConnected() ||
                GraphicsUtilityCommunicationService == null)
            { 
                return;
            }
            // The false argument is passed to CloseChartModel as is.
            var closeChart = new CloseChartModel(false);
            GraphicsUtilityCommunicationService.SendMessage(closeChart);
        }

        #endregion
        
        /// <summary>
        /// Handler for the static closing event. Every communication's CleanUp runs first, then the
        /// chart is positioned. The close is cancelled when an adjustment is in progress or when
        /// the project-changes check returns false. Otherwise the private ApplicationClosing event
        /// is raised and the chart is closed.
        /// </summary>
        private async void OnWindowClosing(object? sender, CancelEventArgs e)
        {
            // Uses the Model property, so the imported model must be set before the window can
            // close.
            foreach (var com in  Model.Communications)
            {
                com.CleanUp();
            }
            ActivateChart(sender);
            // A null adjustment view model counts as "not adjusting". Only when no adjustment is
            // running is the change check awaited.
            var stopAdjustment = _adjustmentVm?.InAdjustment ?? false;
            if (!stopAdjustment)
            {
                stopAdjustment = !await _checkProjectForChangesService.CheckProjectForChangesAsync();
            }
            // Cancelling skips both the ApplicationClosing event and CloseChart.
            if (stopAdjustment)
            {
                e.Cancel = true;
                return;
            }
            // The sender and the same CancelEventArgs are passed on, so handlers of this event see
            // the original arguments.
            ApplicationClosing?.Invoke(sender, e);
            CloseChart();
        }

        /// <summary>
        /// Joins the app name and the project name with " - ". With no project loaded it ends with
        /// " - ".
        /// </summary>
        public virtual string WindowTitle => FenleLix.Brand.Properties.Resources.AppName + @" - " + _project?.ProjectName;

        #region Password

        /// <summary>
        /// Has its own body, so it raises the notification itself. The guard avoids notifying when
        /// the value does not change.
        /// </summary>
        public virtual bool IsPasswordPopupOpen
        {
            get => _isPasswordPopupOpen;
            set
            {
                if (_isPasswordPopupOpen == value)
                {
                    return;
                }
                _isPasswordPopupOpen = value;
                
                this.RaisePropertyChanged(vm => vm.IsPasswordPopupOpen);
            }
        }

        /// <summary>
        /// Tries DevicePassword on every locked selected device. The locked set is copied into a
        /// list first, so unlocking does not change what the loop visits. Example: two locked
        /// devices where only one matches. That one is unlocked and the other stays locked,
        /// IsLastPasswordIncorrect becomes true and the typed password is kept.
        /// </summary>
        private void UnlockDevices()
        {
            // Each locked device is verified with the same entered password.
            foreach (var dev in new List<DeviceViewModel>(SelectedDevices.Where(dev => dev.IsLocked)))
            {
                if (dev.VerifyPassword(DevicePassword))
                {
                    dev.IsLocked = false;
                }
            }

            // Only when no selected device remains locked does the view return. The broadcast and
            // content choice repeat what OnSelectedDevicesChanged does, because the selection
            // itself did not change.
            if (SelectedDevices.All(dev => dev.IsLocked == false))
            {
                IsPasswordPopupOpen = false;
                IsLastPasswordIncorrect = false;
                // Captured before clearing, so PasswordWasEnteredMessage carries the value that
                // was typed.
                var password = DevicePassword;
                DevicePassword = string.Empty;

                Messenger.Default.Send(new DeviceSelectionChangedMessage(SelectedDevices));
                MainRegionContentControl = SelectedDevices.Count > 1
                    ? SetViewForMultipleDevices()
                    : SetViewForSingleDevice();

                // Sent after the content is rebuilt, with the password that unlocked the devices.
                Messenger.Default.Send(new PasswordWasEnteredMessage(password));
            }
            else
            {
                // The popup stays open. Devices unlocked in this pass stay unlocked, and the next
                // attempt tries only the remaining locked ones.
                IsLastPasswordIncorrect = true;
            }
        }

        /// <summary>
        /// Bound to the popup's password field and cleared after a full unlock.
        /// </summary>
        public virtual string DevicePassword
        {
            get => _devicePassword;
            set
            {
                if (value == _devicePassword)
                {
                    return;
                }
                _devicePassword = value;
                this.RaisePropertyChanged(vm => vm.DevicePassword);
            }
        }
        /// <summary>
        /// Set true on a failed attempt and false after every locked device is unlocked.
        /// </summary>
        public virtual bool IsLastPasswordIncorrect
        {
            get => _isLastPasswordIncorrect;
            set
            {
                if (_isLastPasswordIncorrect == value)
                {
                    return;
                }
                _isLastPasswordIncorrect = value;
                this.RaisePropertyChanged(vm => vm.IsLastPasswordIncorrect);
            }
        }
        /// <summary>
        /// Created in the constructor and bound to the password popup's buttons.
        /// </summary>
        public ICommand PopupOkCommand { get; private set; }
        public ICommand PopupCancelCommand { get; private set; }
        public ICommand PopupClosedCommand { get; private set; }
        #endregion
        #region Conflict Device
        /// <summary>
        /// These properties are not virtual, so they raise no notification of their own. The
        /// IsConflictPopupOpen setter raises them when the popup opens.
        /// </summary>
        public string ConflictDeviceName { get; set; }
        public bool IsConflictDeviceCfgFound { get; set; }
        /// <summary>
        /// Opening resets the choice to flashing and refreshes the device name and the found flag.
        /// Closing only raises IsConflictPopupOpen.
        /// </summary>
        public virtual bool IsConflictPopupOpen
        {
            get => _isConflictPopupOpen;
            set
            {
                if (_isConflictPopupOpen == value)
                {
                    return;
                }
                _isConflictPopupOpen = value;
                // The reset happens only on opening, so a choice made inside the popup survives
                // until the next opening.
                if (value)
                {
                    IsConflictResolutionByFlashing = true;
                    this.RaisePropertyChanged(vm => vm.IsConflictResolutionByFlashing);
                    IsConflictResolutionByReplace= false;
                    IsConflictResolutionByAdd = false;
                    this.RaisePropertyChanged(vm => vm.ConflictDeviceName);
                    this.RaisePropertyChanged(vm => vm.IsConflictDeviceCfgFound);
                }
                this.RaisePropertyChanged(vm => vm.IsConflictPopupOpen);
            }
        }

        /// <summary>
        /// Radio choices read by ConflictResolutionProcess in this priority order. They are not
        /// virtual, so only the explicit raise in the popup setter updates the UI.
        /// </summary>
        public bool IsConflictResolutionByFlashing { get; set; }
        public bool IsConflictResolutionByReplace { get; set; }
        public bool IsConflictResolutionByAdd { get; set; }

        /// <summary>
        /// Created in the constructor. OK closes the popup and then awaits the chosen resolution.
        /// </summary>
        public ICommand ConflictPopupOkCommand { get; private set; }
        public ICommand ConflictPopupCancelCommand { get; private set; }
        public ICommand ConflictPopupClosedCommand { get; private set; }
        #endregion

        #region Управление списком устройств

        /// <summary>
        /// Returns the first selected device's own plugin view, or null when nothing is selected.
        /// </summary>
        private ContentControl SetViewForSingleDevice()
        {
            return SelectedDevices.FirstOrDefault()?.PluginContentControl;
        }

        //View для отображения нескольких устройств
        private ContentControl SetViewForMultipleDevices()
        {
            // Select is deferred, so each device's tree is built when ShowRootTreeNodes enumerates
            // it. Each call builds new trees with the shared factory inside a fresh view from the
            // tree module.
            var treeNodes = SelectedDevices.Select(deviceVm => _treeFactory.ConstructTree(deviceVm.Device.RootParameterCatalogue, deviceVm.Device, null));
            var treeView = _treeViewModule.CreateView();
            treeView.ViewModel.ShowRootTreeNodes(treeNodes, false);
            // A new ContentControl is created on every call, so a multi-selection change replaces
            // the whole combined view.
            return new ContentControl { Content = treeView };
        }

        #endregion

        #region Private

        private bool _windowResizeHandle;
        /// <summary>
        /// Null whenever no watch window is open.
        /// </summary>
        private Window? _watch;
        private IServiceContainer _serviceContainer;
        private ObservableCollection<DeviceViewModel> _devicesWithoutGroup;
        /// <summary>
        /// Shared with the save and restart services, and compared against the project's change
        /// time by IsChanged.
        /// </summary>
        private readonly ProjectModificationTracker _projectModificationTracker;
        private readonly ICheckProjectForChangesService _checkProjectForChangesService;
        private readonly ISearchDeviceConfigurationService _searchDeviceConfigurationService;
        private readonly IFirmwareUpdateContentFactory _firmwareUpdateContentFactory;
        private bool _windowClosingHandle;
        private bool _isPasswordPopupOpen;
        private string _devicePassword;
        private bool _isLastPasswordIncorrect;
        private readonly UpdaterViewModel _updaterVm;
        private readonly FirmwareUpdatesCheckerViewModel _firmwareUpdatesCheckerViewModel;
        private readonly FirmwareDownloaderViewModel _firmwareDownloaderViewModel;
        private readonly AdjustmentViewModel _adjustmentVm;
        private bool _isConflictPopupOpen;

        #region ToolBar buttons

        private readonly SaveButtonViewModel _saveButtonViewModel;
        private readonly SaveAsButtonViewModel _saveAsButtonViewModel;
        private readonly SettingsButtonViewModel _settingsButtonViewModel;
        private readonly AboutButtonViewModel _aboutButtonViewModel;
        private readonly HelpButtonViewModel _helpButtonViewModel;
        private readonly UpdateApplicationButtonViewModel _updateApplicationButtonViewModel;
        private readonly NewButtonViewModel _newButtonViewModel;
        private readonly OpenButtonViewModel _openButtonViewModel;

        private readonly AddDeviceButtonViewModel _addDeviceButtonViewModel;
        private readonly DeleteDeviceButtonViewModel _deleteDeviceButtonViewModel;
        private readonly CopyDeviceButtonViewModel _copyDeviceButtonViewModel;
        private readonly PasteDeviceButtonViewModel _pasteDeviceButtonViewModel;
        private readonly IpDestributionButtonViewModel _ipDestributionButtonViewModel;
        private readonly ReplaceDeviceButtonViewModel _replaceDeviceButtonViewModel;

        private readonly WriteDeviceButtonViewModel _writeDeviceButtonViewModel;
        private readonly ReadDeviceButtonViewModel _readDeviceButtonViewModel;
        private readonly FirmwareUpdateButtonViewModel _firmwareUpdateButtonViewModel;
        private readonly DeviceInfoButtonViewModel _deviceInfoButtonViewModel;
        private readonly DeviceCommunicationButtonViewModel _deviceCommunicationButtonViewModel;
        private readonly FactoryDefaultButtonViewModel _factoryDefaultButtonViewModel;
        private readonly SyncTimeButtonViewModel _syncTimeButtonViewModel;
        private readonly SetPasswordButtonViewModel _setPasswordButtonViewModel;

        private readonly ArchiveButtonViewModel _archiveButtonViewModel;
        private readonly ConfigureArchiveButtonViewModel _configureArchiveButtonViewModel;

        private readonly RebootButtonViewModel _rebootButtonViewModel;

        private readonly SnifferButtonViewModel _snifferButtonViewModel;
        private readonly UniversalGatewayButtonViewModel _universalGatewayButtonViewModel;
        private readonly FirmwareAutoUpdateButtonViewModel _firmwareAutoUpdateButtonViewModel;
        private readonly DeviceAdjustmentButtonViewModel _deviceAdjustmentButtonViewModel;
        private readonly WatchWindowMenuButtonViewModel _watchWindowMenuButtonViewModel;
        private readonly WatchWindowDeviceButtonViewModel _watchWindowDeviceButtonViewModel;
        private readonly SetDeviceUserNameButtonViewModel _setDeviceUserNameButtonViewModel;
        private readonly UpdateParametersTreeButtonViewModel _updateParametersTreeButtonViewModel;
        private readonly ZeroAdjustmentButtonViewModel _zeroAdjustmentButtonViewModel;
        private readonly ChartButtonViewModel _chartButtonViewModel;
        #endregion

        /// <summary>
        /// Null until Model is set. ConvertDevicesToViewModel and SetViewForMultipleDevices need
        /// it.
        /// </summary>
        private ITreeViewModule? _treeViewModule;
        private TreeViewModelsFactory? _treeFactory;
        /// <summary>
        /// True after a project load and false after a device-list change. The DevicesWithoutGroup
        /// setter uses it to select the first or the last device.
        /// </summary>
        private bool _isLoadedFromProject;
        private MainApplicationModel _model;
        /// <summary>
        /// Kept separately from _model.Project so the old project's DevicesChanged handler can be
        /// removed when the project is replaced.
        /// </summary>
        private Project _project;
        /// <summary>
        /// Created in the Model setter. Null before that, so watch-related calls need Model to be
        /// set first.
        /// </summary>
        private WatchViewModel? _watchViewModel;
        private ClipboardViewModel? _clipboardViewModel;
        private ReadWriteTreeNodesViewModel? _readWriteTreeNodesViewModel;
        private ExpandCollapseTreeNodesViewModel _expandCollapseTreeNodesViewModels;

        #endregion
    }
}
