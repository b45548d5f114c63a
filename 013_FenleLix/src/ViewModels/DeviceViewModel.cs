/*
 * Presents one Device to the WPF interface and drives its reads, writes, online checks, info
 * dialog and firmware checks. The full constructor builds the device's parameter tree into the
 * given tree view and registers that view as a content view. It also assembles the context menu
 * and subscribes to parameter events, device events and messenger messages, so online and conflict
 * changes reported for the same address reach this device. Each device operation calls the device
 * communication and turns its result or exception into notifications and messenger messages.
 * Afterwards it recomputes the firmware flag. TopStatus picks the single status to show from the
 * device-level and parameter-level status lists by lowest Priority.
 */
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.Services.FirmwareServices;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using NuGet;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using FenleLix.Classes;
using FenleLix.Factories;
using FenleLix.Messages;
using FenleLix.Views;
using PluginsCommonAccessLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;
using Clipboard = System.Windows.Clipboard;
using Brand = FenleLix.Brand;

namespace FenleLix.ViewModels
{
    /// <summary>
    /// The RaisePropertyChanged extension calls in this class come from DevExpress POCO view-model
    /// support, which this attribute opts the class into.
    /// </summary>
    [POCOViewModel]
    public class DeviceViewModel
    {
        private ContentControl _contentControlView;
        private readonly ITreeView _treeView;
        private bool _isBusy;
        private readonly Device _device;
        /// <summary>
        /// The last group of DeviceContextMenu. It is the same list instance, so re-enabling these
        /// buttons when the lock clears affects the menu directly.
        /// </summary>
        private readonly List<MenuButtonViewModel> _devicePrivateCommands;
        private IServiceContainer _serviceContainer;
        /// <summary>
        /// Content views keyed by their runtime type, so at most one view of each type is kept.
        /// </summary>
        private readonly Dictionary<Type, ContentControl> _views;
        private bool _isNewFirmwareAvailable;
        /// <summary>
        /// Device-level statuses (locked, conflict, update and any pushed through PushStatus).
        /// TopStatus merges them with ParametersStatuses.
        /// </summary>
        private List<IStatus> DeviceStatuses { get; } = new List<IStatus>();
        /// <summary>
        /// Set from the local package check. Together with the server flag it feeds
        /// IsNewFirmwareAvailable through UpdateNewFirmwareAvailableState.
        /// </summary>
        private bool _isFirmwareLocalUpdateAvailable;
        /// <summary>
        /// Set from the server package check in IsNeedToDownloadFirmware.
        /// </summary>
        private bool _isFirmwareServerUpdateAvailable;
        /// <summary>
        /// Broadcasts a DeviceMouseClickMessage carrying this view model, so listeners know which
        /// device was clicked.
        /// </summary>
        public ICommand MousePressCommand { get; }

        public Device Device => _device;
        public virtual string Name => _device.DeviceName;

        /// <summary>
        /// Writes straight through to the device's user name, then notifies the binding.
        /// </summary>
        public virtual string UserName
        {
            get => _device.UserDeviceName;
            set
            {
                _device.UserDeviceName = value;
                this.RaisePropertyChanged(vm => vm.UserName);
            }
        }

        /// <summary>
        /// Empty when there is no communication object or its address is blank. Otherwise the
        /// localized label, a colon and the raw address.
        /// </summary>
        public virtual string Address => !string.IsNullOrWhiteSpace(_device.DeviceCommunication?.Address) ? $"{Resources.AddressTxt}: {_device.DeviceCommunication.Address}" : string.Empty;

        /// <summary>
        /// Empty when there is no communication object. It is appended after Name in most
        /// notification texts.
        /// </summary>
        public string AdditionalInfo => _device.DeviceCommunication == null ? string.Empty : _device.DeviceCommunication.AdditionalInfo;

        public void SetBusy(bool value)
        {
            IsBusy = value;
        }

        /// <summary>
        /// Turning busy on disables every button in every context-menu group, and turning it off
        /// enables them all again. The equality check skips that walk when nothing changes.
        /// DeviceContextMenu must already be built, which only the full constructor does.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (value == _isBusy)
                {
                    return;
                }
                _isBusy = value;

                foreach (var privateCommandsGroup in DeviceContextMenu)
                {
                    foreach (var deviceConfigurerCommands in privateCommandsGroup)
                    {
                        deviceConfigurerCommands.IsEnabled = !value;
                    }
                }

                this.RaisePropertyChanged(vm => vm.IsBusy);
            }
        }

        public bool IsOffline => !Device.IsDeviceOnline;

        /// <summary>
        /// Clearing the lock removes every LockedStatus and re-enables the private commands.
        /// Setting it to true only stores the flag on the device. PluginContentControl is re-raised
        /// because its getter hides the view while the device is locked.
        /// </summary>
        public bool IsLocked
        {
            get => Device.IsLocked;
            set
            {
                if (IsLocked == value)
                {
                    return;
                }
                Device.IsLocked = value;
                if (!value)
                {
                    DeviceStatuses.RemoveAll(stat => stat?.GetType() == typeof(LockedStatus));
                    foreach (var privateButton in _devicePrivateCommands)
                    {
                        privateButton.IsEnabled = true;
                    }
                }

                this.RaisePropertyChanged(vm => vm.IsLocked);
                this.RaisePropertyChanged(vm => vm.TopStatus);
                this.RaisePropertyChanged(vm => vm.PluginContentControl);
            }
        }

        public bool IsConflicted => Device.IsDeviceConflict;

        /// <summary>
        /// Uses the communication object's own online or offline image, falling back to the
        /// built-in icons. It reads DeviceCommunication without a null check.
        /// </summary>
        public Bitmap DeviceImage
        {
            get
            {
                if (Device.IsDeviceOnline)
                {
                    return Device.DeviceCommunication.OnlineImage ?? UIThemes.Icons32Pixel.DeviceMX110;
                }
                return Device.DeviceCommunication.OfflineImage ?? UIThemes.Icons32Pixel.DeviceMX110Gray;
            }
        }

        /// <summary>
        /// Filled by IsNeedToDownloadFirmware with the package the server offers, or null.
        /// </summary>
        public IPackage PackageToDownload { get; set; }

        /// <summary>
        /// Filled by CheckForFirmwareUpdates with a locally available package, or null. Its version
        /// is used as the baseline for the server query.
        /// </summary>
        public IPackage PackageToUpdate { get; set; }

        private bool IsFirmwareLocalUpdateAvailable
        {
            get => _isFirmwareLocalUpdateAvailable;
            set
            {
                if (_isFirmwareLocalUpdateAvailable == value)
                {
                    return;
                }
                _isFirmwareLocalUpdateAvailable = value;
                UpdateNewFirmwareAvailableState();
                this.RaisePropertyChanged(vm => vm.IsFirmwareLocalUpdateAvailable);
            }
        }

        private bool IsFirmwareServerUpdateAvailable
        {
            get => _isFirmwareServerUpdateAvailable;
            set
            {
                if (_isFirmwareServerUpdateAvailable == value)
                {
                    return;
                }
                _isFirmwareServerUpdateAvailable = value;
                UpdateNewFirmwareAvailableState();
                this.RaisePropertyChanged(vm => vm.IsFirmwareServerUpdateAvailable);
            }
        }

        /// <summary>
        /// When the user setting turns update notifications off, the setter changes nothing and
        /// raises nothing. For an offline device on the auto-detection protocol, the flag is forced
        /// to false and every UpdateStatus is removed, whatever value is passed. Otherwise only a
        /// real change adds one UpdateStatus (false to true) or removes all of them (true to
        /// false), so repeated true values do not stack statuses.
        /// </summary>
        public bool IsNewFirmwareAvailable
        {
            get => _isNewFirmwareAvailable;
            set
            {
                if (!Properties.Settings.Default.IsNeedToShowUpdateNotification)
                {
                    return;
                }
                if (!Device.IsDeviceOnline && Device.DeviceCommunication.ProtocolName == Resources.AutoDetectionProtocol)
                {
                    DeviceStatuses.RemoveAll(stat => stat?.GetType() == typeof(UpdateStatus));
                    _isNewFirmwareAvailable = false;
                }
                else
                {
                    if (value == _isNewFirmwareAvailable)
                    {
                        return;
                    }
                    _isNewFirmwareAvailable = value;
                    if (!value)
                    {
                        DeviceStatuses.RemoveAll(stat => stat?.GetType() == typeof(UpdateStatus));
                    }
                    else
                    {
                        DeviceStatuses.Add(new UpdateStatus());
                    }
                }

                this.RaisePropertyChanged(vm => vm.IsNewFirmwareAvailable);
                this.RaisePropertyChanged(vm => vm.TopStatus);
            }
        }

        /// <summary>
        /// The tooltip shows only while the update status is the one TopStatus has chosen. A
        /// higher-priority status such as a lock hides it.
        /// </summary>
        public virtual bool IsNewFirmwareTooltipEnable => IsNewFirmwareAvailable && TopStatus is UpdateStatus;

        /// <summary>
        /// The getter returns null while the device is locked or conflicted, which hides the view.
        /// The stored view is kept and comes back once those flags clear and the property is
        /// re-raised.
        /// </summary>
        public ContentControl PluginContentControl
        {
            get => Device.IsLocked || Device.IsDeviceConflict ? null : _contentControlView;
            set
            {
                _contentControlView = value;
                this.RaisePropertyChanged(vm => vm.PluginContentControl);
            }
        }

        /// <summary>
        /// Groups of context-menu buttons. The additional groups from the constructor come first,
        /// and the private commands are the last group.
        /// </summary>
        public List<List<MenuButtonViewModel>> DeviceContextMenu { get; set; }

        /// <summary>
        /// Snapshot of the non-null statuses of all device parameters, rebuilt from scratch by
        /// OnParameterStatusChanged.
        /// </summary>
        private IList<IStatus> ParametersStatuses { get; set; }

        /// <summary>
        /// Device statuses are concatenated before parameter statuses, and OrderBy is stable, so on
        /// equal Priority the earliest device status wins. For example, an UpdateStatus with
        /// Priority 2 and a parameter status with Priority 1 yields the parameter status. Returns
        /// null when both lists are empty or hold only nulls.
        /// </summary>
        public IStatus TopStatus => DeviceStatuses.Concat(ParametersStatuses).Where(status => status != null).OrderBy(status => status.Priority)
                    .FirstOrDefault();

        /// <summary>
        /// Resolved from the tree view's view model, not from this view model's own container.
        /// </summary>
        public IExpandCollapseService ExpandCollapseService => TreeViewModelServiceContainer.GetService<IExpandCollapseService>();

        private IServiceContainer TreeViewModelServiceContainer => _treeView.ViewModel.GetServiceContainer();
        /// <summary>
        /// Created on first access and then reused. NotificationService below is resolved from it.
        /// </summary>
        public IServiceContainer ServiceContainer=> _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));

        public virtual INotificationService NotificationService => ServiceContainer.GetService<INotificationService>();

        #region Конструкторы и инициализация

        /// <summary>
        /// Sets only the device. The views, tree view, context menu and status snapshot stay unset,
        /// so members that use them need the full constructor.
        /// </summary>
        public DeviceViewModel(Device device)
        {
            _device = device;
        }

        /// <summary>
        /// The tree view is expected to be a ContentControl. It becomes both the initial
        /// PluginContentControl and the first registered content view.
        /// </summary>
        public DeviceViewModel(Device device, ITreeView treeView, TreeViewModelsFactory treeFactory, IEnumerable<List<MenuButtonViewModel>> additionalContextButtons = null, List<MenuButtonViewModel> advancedContextButtons = null)
        {
            _views = new Dictionary<Type, ContentControl>();
            _device = device;
            _treeView = treeView;

            PluginContentControl = _treeView as ContentControl;

            // Shows a single root node built from the device's root parameter catalogue.
            _treeView.ViewModel.ShowRootTreeNodes(new ObservableCollection<ITreeNode> { treeFactory.ConstructTree(_device.RootParameterCatalogue, Device) }, false);

            List<IStatus> parametersStatuses = new List<IStatus>();

            // IsLocked and IsConflicted read the device, so the initial statuses reflect the
            // device state at construction time.
            if (IsLocked)
            {
                DeviceStatuses.Add(new LockedStatus());
            }
            if (IsConflicted)
            {
                DeviceStatuses.Add(new ConflictStatus());
            }

            parametersStatuses.AddRange(Device.AllDeviceParameters.Select(parameter => parameter.Status).Where(status => status != null)); ;
            ParametersStatuses = parametersStatuses;

            DeviceContextMenu = new List<List<MenuButtonViewModel>>();
            // The additional groups go first, so the private commands always end up as the last
            // group.
            DeviceContextMenu.AddRange(additionalContextButtons ?? new List<List<MenuButtonViewModel>>());

            _devicePrivateCommands = new List<MenuButtonViewModel>();
            _devicePrivateCommands.AddRange(advancedContextButtons ?? new List<MenuButtonViewModel>());
            DeviceContextMenu.Add(_devicePrivateCommands);

            // Any parameter status change rebuilds ParametersStatuses and re-raises TopStatus.
            foreach (var param in Device.AllDeviceParameters)
            {
                param.StatusChanged += OnParameterStatusChanged;
            }
            Device.DeviceOnlineStatusChanged += OnDeviceOnlineStatusChanged;
            Device.DeviceConflictStatusChanged += OnDeviceConflictStatusChanged;

            // Acts only for messages with this device's address that differ from the current
            // online state. The change is applied on the UI dispatcher.
            Messenger.Default.Register<DeviceOnlineStatusChangeMessage>(this, message =>
            {
                if (message.Address == _device.DeviceCommunication.Address && message.IsOnline != _device.IsDeviceOnline)
                {
                    Application.Current.Dispatcher.Invoke(() => Device.IsDeviceOnline = message.IsOnline);
                }
            });
            // Besides the address, the message must name this device's Id. Messages only ever
            // raise the conflict flag, never clear it. After flagging, the main window view model
            // is asked to refresh its selected devices.
            Messenger.Default.Register<DeviceConflictStatusChangeMessage>(this, message =>
            {
                if (message.Address == _device.DeviceCommunication.Address && message.IdDevice == device.Id &&
                    !_device.IsDeviceConflict)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Device.IsDeviceConflict = true;
                        (Application.Current.MainWindow.DataContext as MainWindowViewModel)?.UpdateSelectedDevices();
                    });
                }
            });

            MousePressCommand = new DelegateCommand(() =>
            {
                Messenger.Default.Send(new DeviceMouseClickMessage(this));
            });
            AddContentControlView(_treeView as ContentControl);
        }

        /// <summary>
        /// A view whose type is already registered is ignored, so the first one added for a type is
        /// kept.
        /// </summary>
        public void AddContentControlView(ContentControl contentControl)
        {
            if (!_views.ContainsKey(contentControl.GetType()))
            {
                _views.Add(contentControl.GetType(), contentControl);
            }
        }
        
        /// <summary>
        /// The type must have been registered through AddContentControlView, otherwise the
        /// dictionary indexer throws KeyNotFoundException.
        /// </summary>
        public void ShowContentControlView(Type type)
        {
            PluginContentControl = _views[type];
        }

        public void ShowDefaultView()
        {
            PluginContentControl = _views[_views.Keys.First()];
        }

        #endregion

        #region Обработчики событий

        /// <summary>
        /// Only the image depends on online state here. It is raised through the dispatcher, and
        /// the bool argument is not used.
        /// </summary>
        protected void OnDeviceOnlineStatusChanged(object sender, bool b)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.RaisePropertyChanged(vm => vm.DeviceImage);
            });
        }
        
        /// <summary>
        /// Each true event appends a ConflictStatus, and a false event removes all of them.
        /// PluginContentControl is re-raised because its getter hides the view while the device is
        /// conflicted.
        /// </summary>
        protected void OnDeviceConflictStatusChanged(object sender, bool b)
        {
            if (b)
            {
                DeviceStatuses.Add(new ConflictStatus());
            }
            else
            {
                DeviceStatuses.RemoveAll(stat => stat?.GetType() == typeof(ConflictStatus));
            }
            this.RaisePropertyChanged(vm => vm.TopStatus);
            this.RaisePropertyChanged(vm => vm.PluginContentControl);
        }

        #endregion

        #region Методы, обращающиеся к устройству
        #region Чтение параметров

        /// <summary>
        /// Busy is set around the device call. A partial or failed result shows up to three
        /// notifications: failed parameters, out-of-range parameters and failed attributes. The
        /// device is then marked online, because a result came back at all. The success
        /// notification appears only for full success. The finally block recomputes the firmware
        /// flag, since online state changes whether updates are shown for auto-detection devices.
        /// </summary>
        public async Task ReadParameters(IReadOnlyList<Parameter> parameters = null)
        {
            try
            {
                IsBusy = true;
                ReadWriteResult result = await Device.ReadParameters(parameters);
                if (result.Status == ReadWriteStatus.PartialSuccess || result.Status == ReadWriteStatus.Fail)
                {
                    if (result.FailedParameters != null && result.FailedParameters.Any())
                    {
                        string resultErrorMessage = FormatParameterErrorMessage(result);
                        NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationReadParametersErrorTitle, resultErrorMessage, false)).ShowAsync();
                    }

                    if (result.FailedOutOfRangeParameters != null && result.FailedOutOfRangeParameters.Any())
                    {
                        string resultErrorMessage = FormatParameterErrorOutOfRangeMessage(result);
                        NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationReadParametersOutOfRangeErrorTitle, resultErrorMessage, false)).ShowAsync();
                    }

                    if (result.FailedAttributes != null && result.FailedAttributes.Any())
                    {
                        string resultErrorMessage = FormatAttributeErrorMessage(result);
                        NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationWriteParametersErrorTitle, resultErrorMessage, false)).ShowAsync();
                    }
                }
                // Reached for Fail as well as Success, because the device answered.
                Device.IsDeviceOnline = true;
                this.RaisePropertyChanged(vm => vm.DeviceImage);
                this.RaisePropertyChanged(vm => vm.TopStatus);
                IsBusy = false;
                if (result.Status == ReadWriteStatus.Success)
                {
                    NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationParametersReadTitle,
                        Resources.NotificationFromDeviceTxt + " " + Name + " " + AdditionalInfo, true)).ShowAsync();
                }
            }
            catch (DeviceOfflineException exception)
            {
                IsBusy = false;
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(exception.DeviceAddress, false));
                this.RaisePropertyChanged(vm => vm.TopStatus);
                this.RaisePropertyChanged(vm => vm.DeviceImage);
                NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationReadParametersErrorTitle,
                    string.Format(Resources.ReadWriteOfflineDeviceError, Name + " " +
                                                                          AdditionalInfo), false)).ShowAsync();
            }
            catch (DeviceConflictException exception)
            {
                IsBusy = false;
                // This conflict kind is handled as an offline device with the mismatch message,
                // and the conflict flag is left alone.
                if (exception.IsMxDevice)
                {
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(exception.DeviceAddress, false));
                    this.RaisePropertyChanged(vm => vm.TopStatus);
                    this.RaisePropertyChanged(vm => vm.DeviceImage);
                    NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationReadParametersErrorTitle,
                        string.Format(Resources.NotificationMismatchMessage, Brand.Properties.Resources.AppTitleMessageLowecase), false)).ShowAsync();
                    return;
                }
                // A conflict means the device responded, so the online state is also broadcast as
                // true when the device is currently marked offline.
                Messenger.Default.Send(new DeviceConflictStatusChangeMessage(exception.DeviceAddress, Device.Id));
                if (!Device.IsDeviceOnline)
                {
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(exception.DeviceAddress, true));
                }
                NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationReadParametersErrorTitle,
                    string.Format(Resources.NotificationConflictMessageExt, Name + " " +
                                                                             AdditionalInfo), false)).ShowAsync();
            }
            catch (Exception)
            {
                IsBusy = false;
                NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationReadParametersErrorTitle,
                    Resources.ReadParametersError, false)).ShowAsync();
            }
            finally
            {
                UpdateNewFirmwareAvailableState();
            }
        }

        

        #endregion
        #region Запись параметров
        /// <summary>
        /// Does nothing for a device already marked offline. Otherwise it mirrors ReadParameters,
        /// with two differences: the success notification appears only when some parameter or
        /// attribute was actually updated, and a ParameterErrorValueException gets its own message.
        /// </summary>
        public async Task WriteParameters(IReadOnlyList<Parameter> parameters = null)
        {
            if (!Device.IsDeviceOnline)
            {
                return;
            }
            try
            {
                IsBusy = true;
                ReadWriteResult result = await Device.WriteParameters(parameters);
                if (result.Status == ReadWriteStatus.PartialSuccess || result.Status == ReadWriteStatus.Fail)
                {
                    if (result.FailedParameters != null && result.FailedParameters.Any())
                    {
                        string resultErrorMessage = FormatParameterErrorMessage(result);
                        NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationWriteParametersErrorTitle, resultErrorMessage, false)).ShowAsync();
                    }

                    if (result.FailedAttributes != null && result.FailedAttributes.Any())
                    {
                        string resultErrorMessage = FormatAttributeErrorMessage(result);
                        NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationWriteParametersErrorTitle, resultErrorMessage, false)).ShowAsync();
                    }
                }
                Device.IsDeviceOnline = true;
                this.RaisePropertyChanged(vm => vm.DeviceImage);
                this.RaisePropertyChanged(vm => vm.TopStatus);
                IsBusy = false;
                if (result.Status == ReadWriteStatus.Success)
                {
                    if ((result.UpdatedParameters != null && result.UpdatedParameters.Any()) ||
                        (result.UpdatedAttributes != null && result.UpdatedAttributes.Any()))
                    {
                        NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationParametersWriteTitle, 
                            Resources.NotificationInDeviceTxt+ " " +Name + " " + AdditionalInfo, true)).ShowAsync();
                    }
                    
                }
            }
            catch (DeviceOfflineException exception)
            {
                IsBusy = false;
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(exception.DeviceAddress, false));
                NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationWriteParametersErrorTitle,
                    string.Format(Resources.ReadWriteOfflineDeviceError, Name + " " + AdditionalInfo), false)).ShowAsync();
            }
            catch (DeviceConflictException exception)
            {
                IsBusy = false;
                if (exception.IsMxDevice)
                {
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(exception.DeviceAddress, false));
                    NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationWriteParametersErrorTitle,
                        string.Format(Resources.NotificationMismatchMessage, Brand.Properties.Resources.AppTitleMessageLowecase), false)).ShowAsync();
                    return;
                }
                Messenger.Default.Send(new DeviceConflictStatusChangeMessage(exception.DeviceAddress, Device.Id));
                if (!Device.IsDeviceOnline)
                {
                    // Unlike the read path, the online broadcast here uses the device's own
                    // address instead of the exception's.
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(Device.DeviceCommunication.Address, true));
                }
                NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationWriteParametersErrorTitle,
                    string.Format(Resources.NotificationConflictMessageExt, Name + " " +
                                                                             AdditionalInfo), false)).ShowAsync();
            }
            catch (ParameterErrorValueException)
            {
                IsBusy = false;
                NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationWriteParametersErrorTitle,
                    Resources.WriteErrorValueParameterError, false)).ShowAsync();
            }
            catch (Exception)
            {
                IsBusy = false;
                NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationWriteParametersErrorTitle,
                    Resources.WriteParametersError, false)).ShowAsync();
            }
            finally
            {
                UpdateNewFirmwareAvailableState();
            }
        }

        /// <summary>
        /// The result message on the first line, then one failed parameter name per line.
        /// </summary>
        private static string FormatParameterErrorMessage(ReadWriteResult result)
        {
            StringBuilder resultMessageSb = new StringBuilder();
            resultMessageSb.AppendLine(result.Message);
            foreach (var param in result.FailedParameters)
            {
                resultMessageSb.AppendLine(param.Name);
            }
            return resultMessageSb.ToString();
        }

        /// <summary>
        /// Same layout as FormatParameterErrorMessage, but lists the out-of-range parameters.
        /// </summary>
        private static string FormatParameterErrorOutOfRangeMessage(ReadWriteResult result)
        {
            StringBuilder resultMessageSb = new StringBuilder();
            resultMessageSb.AppendLine(result.Message);
            foreach (var param in result.FailedOutOfRangeParameters)
            {
                resultMessageSb.AppendLine(param.Name);
            }
            return resultMessageSb.ToString();
        }

        /// <summary>
        /// Attribute names that fail on more than one parameter are collapsed into one line each;
        /// the remaining attributes get a line of their own. For failed attributes A on P1, A on P2
        /// and B on P3, the output is the message, then the group text formatted with "A" followed
        /// by "P1 P2 ", then the single-attribute text for B and P3.
        /// </summary>
        private static string FormatAttributeErrorMessage(ReadWriteResult result)
        {
            StringBuilder resultMessageSb = new StringBuilder();
            resultMessageSb.AppendLine(result.Message);
            List<IGrouping<string, Attribute>> failedAttributesGroups = result.FailedAttributes.GroupBy((attribute) => attribute.Name).Where((group) => group.Count() > 1).ToList();
            if (failedAttributesGroups.Any())
            {
                List<Attribute> failedAttributes = new List<Attribute>();
                failedAttributes.AddRange(result.FailedAttributes);
                foreach (var failedAttributesGroup in failedAttributesGroups)
                {
                    // The seed is the localized group header filled with the shared name. Each
                    // parent parameter name is appended to it with a trailing space.
                    string attributeGroupString = failedAttributesGroup.Aggregate(string.Format(Resources.ReadWriteAttributesError, failedAttributesGroup.FirstOrDefault()?.Name), (current, attribute) => current + (attribute.ParentParameter.Name + " "));
                    resultMessageSb.AppendLine(attributeGroupString);
                }

                var attributesLists = failedAttributesGroups.SelectMany((group) => group).ToList();
                // Removes the grouped attributes, leaving those whose name occurs only once.
                var singleAttributes = failedAttributes.Except(attributesLists);
                foreach (Attribute attr in singleAttributes)
                {
                    resultMessageSb.AppendLine(string.Format(Resources.ReadWriteAttributeError, attr.Name, attr.ParentParameter.Name));
                }
                
            }
            else
            {
                foreach (Attribute attribute in result.FailedAttributes)
                {
                    resultMessageSb.AppendLine(string.Format(Resources.ReadWriteAttributeError, attribute.Name, attribute.ParentParameter.Name));
                }
            }

            return resultMessageSb.ToString();
        }
        #endregion
        #region Проверка связи
        /// <summary>
        /// Maps the probe result to flags. A tree mismatch means online and conflicted. An Mx tree
        /// mismatch means offline and not conflicted. Offline means offline. A version mismatch
        /// counts as online and shows a notification. The conflict flag is cleared for every result
        /// except a tree mismatch. Returns true only for a plain Online result.
        /// </summary>
        public async Task<bool> CheckIsOnline()
        {
            var comResult = await Device.DeviceCommunication.CheckIsOnline();
            if (comResult == DeviceOnlineStatus.OnlineVersionMismatch)
            {
                NotificationService.CreateCustomNotification(new NotificationViewModel("Version mismatch", "Bad luck, bro.", false)).ShowAsync();
            }

            Device.IsDeviceConflict = comResult == DeviceOnlineStatus.OnlineTreeMismatch;
            Device.IsDeviceOnline = comResult != DeviceOnlineStatus.Offline && comResult != DeviceOnlineStatus.OnlineTreeMismatchMx;
            UpdateNewFirmwareAvailableState();
            
            return comResult == DeviceOnlineStatus.Online;
        }


        #endregion

        #region Прошивка

        /// <summary>
        /// Without an auto-update service this returns false and leaves the server flag unchanged.
        /// The server is queried with the locally downloaded package version when there is one,
        /// otherwise with the version the device reports. For example, a device on 1.2 with a local
        /// package 1.3 is queried with "1.3". So CheckForFirmwareUpdates should run first for the
        /// local version to count.
        /// </summary>
        public async Task<bool> IsNeedToDownloadFirmware()
        {
            var autoUpdateService = Device.DeviceCommunication.GetService<IFirmwareAutoUpdateService>();
            if (autoUpdateService == null)
            {
                return false;
            }

            string downloadedVersion = "";
            if (PackageToUpdate != null)
            {
                downloadedVersion = PackageToUpdate.Version.ToString();
            }

            Configurer.CommonObjects.DeviceInfoClasses.DeviceInfoData deviceInfo = await autoUpdateService.GetDeviceInfo(Device);
            IPackage packageToDownload = await autoUpdateService.GetPackageToDownload(deviceInfo.Name, downloadedVersion != string.Empty ? downloadedVersion : deviceInfo.Version);
            PackageToDownload = packageToDownload;

            // Set regardless of protocol, so the update status can appear even when the return
            // value below is false.
            IsFirmwareServerUpdateAvailable = PackageToDownload != null;

            // On the auto-detection protocol a download is only reported as needed while the
            // device is online.
            return Device.DeviceCommunication.ProtocolName == Resources.AutoDetectionProtocol ? (PackageToDownload != null && Device.IsDeviceOnline) : (PackageToDownload != null);
        }

        /// <summary>
        /// Without an auto-update service the package and flag keep their previous values.
        /// </summary>
        public async Task CheckForFirmwareUpdates()
        {
            var autoUpdateService = Device.DeviceCommunication.GetService<IFirmwareAutoUpdateService>();
            if (autoUpdateService == null)
            {
                return;
            }
            PackageToUpdate = await autoUpdateService.GetPackageToUpdate(Device);
            IsFirmwareLocalUpdateAvailable = PackageToUpdate != null;
        }

        #endregion

        /// <summary>
        /// Probes the device again instead of trusting the cached flags. Only a plain Online result
        /// opens the modal info dialog. The two tree-mismatch results update the flags and notify.
        /// Any other result does nothing.
        /// </summary>
        public async Task ShowDeviceInfo()
        {
            try
            {
                DeviceOnlineStatus status = await Device.DeviceCommunication.CheckIsOnline();
                if (status == DeviceOnlineStatus.Online)
                {
                    var service = Device.DeviceCommunication.GetService<IInfoService>();
                    DeviceInfo deviceInfo = await service.GetDeviceInfo();
                    // Info counts as empty when both parts are null, or when the main part is null
                    // or empty and the additional part is empty. The exception thrown here is
                    // handled by the general catch below, which logs it and shows the generic
                    // message.
                    if ((deviceInfo.MainInfo == null && deviceInfo.AdditionalInfo == null) || (deviceInfo.MainInfo?.Count == 0 || deviceInfo.MainInfo == null) && deviceInfo.AdditionalInfo.Count == 0)
                    {
                        throw new ArgumentNullException("Info cannot be empty");
                    }

                    Device.IsDeviceOnline = true;

                    // Lets the dialog re-query the same info service for fresh data.
                    Func<Task<DeviceInfo>> updateCommand = async () => await service.GetDeviceInfo();

                    DeviceInfoViewModel infoViewModel = ViewModelSource.Create(() => new DeviceInfoViewModel(deviceInfo, updateCommand, Device.DeviceCommunication.Address));
                    ((ISupportParentViewModel)infoViewModel).ParentViewModel = this;

                    new DeviceInfoView() { DataContext = infoViewModel }.ShowDialog();
                }
                if (status == DeviceOnlineStatus.OnlineTreeMismatch)
                {
                    Device.IsDeviceConflict = true;
                    Device.IsDeviceOnline = true;
                    NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationDeviceInfoErrorTitle,
                               Resources.NotificationConflictMessage, false)).ShowAsync();
                    
                }
                if (status == DeviceOnlineStatus.OnlineTreeMismatchMx)
                {
                    Device.IsDeviceConflict = false;
                    Device.IsDeviceOnline = false;
                    NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationDeviceInfoErrorTitle,
                        string.Format(Resources.NotificationMismatchMessage, Brand.Properties.Resources.AppTitleMessageLowecase), false)).ShowAsync();

                }
                
            }
            catch (DeviceOfflineException)
            {
                // A timeout, unlike this case, leaves the online flag unchanged.
                Device.IsDeviceOnline = false;
                NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationDeviceInfoErrorTitle,
                           Resources.NotificationDeviceOfflineMessage, false)).ShowAsync();

            }
            catch (TimeoutException)
            {
                NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationDeviceInfoErrorTitle,
                           Resources.NotificationDeviceTimeoutMessage, false)).ShowAsync();
            }
            catch (Exception exc)
            {
                JalmenexLogging.LogErrorException(typeof(DeviceViewModel), "ShowDeviceInfo", "", exc, "");
                NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.NotificationDeviceInfoErrorTitle,
                    string.Format(Resources.NotificationDeviceExceptionMessage, Brand.Properties.Resources.AppTitleMessage, Brand.Properties.Resources.AppTitleMessageLowecase), false)).ShowAsync();
            }
        }

        #endregion

        #region Другие методы
        public bool VerifyPassword(string password)
        {
            return Device.VerifyPassword(password);
        }

        /// <summary>
        /// The argument must be a DevExpress TextEdit. Passing true to SetDataObject keeps the
        /// copied text on the clipboard after the application exits.
        /// </summary>
        public void Cut(object deviceUserName)
        {
            Clipboard.SetDataObject((deviceUserName as DevExpress.Xpf.Editors.TextEdit).SelectedText, true);
            (deviceUserName as DevExpress.Xpf.Editors.TextEdit).SelectedText = string.Empty;
        }
        public void Copy(object deviceUserName)
        {
            Clipboard.SetDataObject((deviceUserName as DevExpress.Xpf.Editors.TextEdit).SelectedText, true);
        }

        /// <summary>
        /// Replaces the current selection, or inserts at the caret when nothing is selected, with
        /// the clipboard text.
        /// </summary>
        public void Paste(object deviceUserName)
        {
            (deviceUserName as DevExpress.Xpf.Editors.TextEdit).SelectedText = Clipboard.GetText();
        }
        #endregion

        /// <summary>
        /// Rebuilds the parameter status snapshot from all device parameters and raises TopStatus
        /// on the dispatcher. Each call also appends a LockedStatus or ConflictStatus to
        /// DeviceStatuses while the device is locked or conflicted.
        /// </summary>
        private void OnParameterStatusChanged(object sender, EventArgs eventArgs)
        {
            List<IStatus> parametersStatuses = new List<IStatus>();

            if (IsLocked)
            {
                DeviceStatuses.Add(new LockedStatus());
            }
            if (IsConflicted)
            {
                DeviceStatuses.Add(new ConflictStatus());
            }

            parametersStatuses.AddRange(Device.AllDeviceParameters.Select(parameter => parameter.Status).Where(status => status != null)); ;
            ParametersStatuses = parametersStatuses;
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.RaisePropertyChanged(vm => vm.TopStatus);
            });
        }

        /// <summary>
        /// Passes through the IsNewFirmwareAvailable setter and its gates. Calling it after online
        /// state changes therefore re-applies the rule that offline auto-detection devices show no
        /// update.
        /// </summary>
        private void UpdateNewFirmwareAvailableState()
        {
            IsNewFirmwareAvailable = IsFirmwareLocalUpdateAvailable || IsFirmwareServerUpdateAvailable;
        }

        /// <summary>
        /// Appends without checking for duplicates. The type-based RemoveAll calls in this class
        /// are the only way statuses leave the list.
        /// </summary>
        public void PushStatus(IStatus status)
        {
            DeviceStatuses.Add(status);
            this.RaisePropertyChanged(vm => vm.TopStatus);
        }
    }
}
