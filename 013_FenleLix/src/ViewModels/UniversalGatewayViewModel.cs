/*
 * Backs a dialog that sets a gateway device to one of two master modes, Ethernet or RS485, and
 * edits its routing table. The constructor builds string-keyed lookup dictionaries and then fills
 * its state from one of two sources: the device's saved project info, or values obtained from
 * DeviceInformationManager. SelectRoutingRecords turns the routing table into the editable Routes
 * collection. Changes to Routes and to each route's properties run a duplicate check, which flags
 * matching routes and controls the Apply button. Apply writes the mode and routing table through
 * IUniversalGatewayService and then stores the settings in the project, while closing or
 * cancelling only stores them in the project.
 */
using CommonMxCommunication.DeviceStructs.Gateway;
using CommonMxCommunication.Factories.Gateway;
using Configurer.CommonObjects.GatewayClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.ValueTypes;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.XtraPrinting.Native;
using FenleLix.Localization.Properties;
using Jalmenex.UI.Framework.Converters;
using UIThemes;
using FenleLix.GatewayModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Collections.Specialized;
using FenleLix.Classes;
using Enum = Configurer.CommonObjects.ValueTypes.Enum;

namespace FenleLix.ViewModels
{
    /// <summary>
    /// Вьюмодель окна "Универсальный мастер"
    /// </summary>
    [POCOViewModel]
    public class UniversalGatewayViewModel : ViewModelBase
    {
        /// <summary>
        /// Port index written into each RS485-master record; WriteUARTMasterRecord hex-converts it
        /// before building the RoutePort.
        /// </summary>
        private const int UARTPort = 0;
        /// <summary>
        /// Slave address given to both sides of new default routes, and also the table position
        /// where WriteEthernetMasterRecord places its single record.
        /// </summary>
        private const int DefaultSlaveAddress = 1;
        /// <summary>
        /// Default port for new routes, in the same text form RoutePortFactory receives from
        /// HexConverter.ToHexString when routes are read back from records.
        /// </summary>
        private const string DefaultPort = "1F6";

        public string InterfaceSelection => Resources.UniversalGateway_InterfaceSelectionTxt;
        public string ProtocolSelection => Resources.UniversalGateway_ProtocolSelectionTxt;
        /// <summary>
        /// The Master and Slave headings are formatted from the same resources, so each Ethernet
        /// pair and each RS485 pair yields identical text.
        /// </summary>
        public string MasterEthernet => string.Format(Resources.UniversalGateway_NetSettingsTxt, Resources.UniversalGateway_Ethernet);
        public string SlaveEthernet => string.Format(Resources.UniversalGateway_NetSettingsTxt, Resources.UniversalGateway_Ethernet);
        public string MasterRS485 => string.Format(Resources.UniversalGateway_NetSettingsTxt, Resources.UniversalGateway_Rs485);
        public string SlaveRS485 => string.Format(Resources.UniversalGateway_NetSettingsTxt, Resources.UniversalGateway_Rs485);
        public string AddressMatching => Resources.UniversalGateway_AddressMatching;
        public string IpAddressTxt => Resources.IpAddress;
        public string SlaveAddressTxt => Resources.UniversalGateway_SlaveAddress;
        public string PortTxt => Resources.UniversalGateway_Port;
        public string CommentTxt => Resources.UniversalGateway_Comment;

        public string CancelTitle => Resources.UniversalGateway_CancelTitle;
        public string AcceptTitle => Resources.UniversalGateway_AcceptTitle;

        /// <summary>
        /// Each get creates a new converter and converts the bitmap again, so the view receives a
        /// fresh ImageSource whenever it rereads the property.
        /// </summary>
        public virtual ImageSource AddDeviceButtonIcon => (ImageSource)new BitmapToImageSourceConverter().Convert(Icons16Pixel.AddDevice, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture);
        public virtual string AddDeviceButtonTxt => Resources.UniversalGateway_AddRouteTxt;

        public virtual ImageSource DeleteDeviceButtonIcon => (ImageSource)new BitmapToImageSourceConverter().Convert(Icons16Pixel.Delete, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture);
        public virtual string DeleteDeviceButtonTxt => Resources.UniversalGateway_DeleteRouteTxt;

        public virtual ImageSource RemoveButtonIcon => (ImageSource)new BitmapToImageSourceConverter().Convert(Icons16Pixel.Remove, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture);

        /// <summary>
        /// Изображение выбранного режима работы
        /// </summary>
        public virtual string MasterImage { get; set; }

        /// <summary>
        /// Each mode string maps to a setter for its own panel's visibility. CollapseAllPanels runs
        /// every setter with Collapsed, and SelectedMode then shows only the panel of the chosen
        /// mode.
        /// </summary>
        private delegate void SetVisibility(Visibility visibility);
        private Dictionary<string, SetVisibility> _netSettingsPanelsVisibilities;
        public virtual Visibility IsMasterEthernetPanelVisible { get; set; }
        public virtual Visibility IsMasterRS485PanelVisible { get; set; }
        /// <summary>
        /// Сервис, управляющий уведомлениями
        /// </summary>
        public INotificationService NotificationService { get; set; }
        /// <summary>
        /// Имя устройства в окне
        /// </summary>
        public string DeviceName { get; set; }
        /// <summary>
        /// Короткое имя устройства
        /// </summary>
        public string DeviceShortName { get; set; }
        /// <summary>
        /// Максимальное количество устройств, обрабатываемых мастером
        /// </summary>
        public int MaxDevicesCount { get; set; }

        /// <summary>
        /// Видимость панелей выбора протокола преобразования
        /// </summary>
        public virtual Visibility SelectedProtocolVisibility { get; set; }
        /// <summary>
        /// Per-mode visibility of the protocol selector: it is shown only in Ethernet master mode,
        /// the only mode whose written record uses SelectedProtocol.
        /// </summary>
        private Dictionary<string, Visibility> _selectedProtocolVisibility;
        /// <summary>
        /// Maps each mode string to the value passed to
        /// IUniversalGatewayService.SetMasterConfiguration.
        /// </summary>
        private Dictionary<string, ushort> _masterMode;

        /// <summary>
        /// Список режимов работы
        /// </summary>
        public virtual IEnumerable<string> UniversalGatewayModes { get; set; }
        /// <summary>
        /// Список протоколов преобразования
        /// </summary>
        public virtual IEnumerable<string> UniversalGatewayProtocols { get; set; }
        /// <summary>
        /// Список маршрутов
        /// </summary>
        public virtual ObservableCollection<UARTMasterRoute> Routes { get; set; }
        /// <summary>
        /// Список маршрутов с дублирующимися адресами
        /// </summary>
        public virtual ObservableCollection<UARTMasterRoute> DuplicateRoutes { get; set; }
        /// <summary>
        /// Both are set to the last route after loading and after AddRoute; DeleteRoute reassigns
        /// SelectedItem from CurrentItem while routes remain.
        /// </summary>
        public virtual UARTMasterRoute CurrentItem { get; set; }
        public virtual UARTMasterRoute SelectedItem { get; set; }
        /// <summary>
        /// Gates AddRoute. It turns false once Routes reaches MaxDevicesCount, and DeleteRoute
        /// turns it back on.
        /// </summary>
        public virtual bool AllowNewItemRow { get; set; }

        /// <summary>
        /// Активность кнопки добавления устройства
        /// </summary>
        public virtual bool AddDeviceButtonIsEnabled { get; set; } = true;
        /// <summary>
        /// Активность кнопки удаления устройств
        /// </summary>
        public virtual bool DeleteDeviceButtonIsEnabled { get; set; } = true;
        /// <summary>
        /// Активность кнопки "Применить"
        /// </summary>
        public virtual bool AcceptSettingsButtonIsEnabled { get; set; } = true;
        /// <summary>
        /// Активность кнопки "Отмена"
        /// </summary>
        public virtual bool CancelButtonIsEnabled { get; set; } = true;

        /// <summary>
        /// Менеджер устройства в проекте
        /// </summary>
        public Device Device { get; set; }
        /// <summary>
        /// Менеджер FenleLix устройства в проекте
        /// </summary>
        public DeviceViewModel DeviceVm { get; set; }

        /// <summary>
        /// Receives RefreshLastChangesTime whenever the mode, the protocol or any route changes
        /// after the initial load.
        /// </summary>
        private Project Project { get; set; }

        /// <summary>
        /// Настройки протокола Ethernet
        /// </summary>
        public List<ParameterInformation> NetworkSettings
        {
            get
            {
                return _networkProtocolInformation;
            }
            // Assigning through the setter raises change notification, as LoadInfoFromProject
            // does; GetNetworkProtocolInformation writes the backing field directly and raises
            // none.
            set
            {
                _networkProtocolInformation = value;
                this.RaisePropertyChanged(vm => vm.NetworkSettings);
            }
        }
        /// <summary>
        /// Настройки UART протокола
        /// </summary>
        public List<ParameterInformation> UARTSettings
        {
            get
            {
                return _uartProtocolInformation;
            }
            // Same rule as NetworkSettings: GetUARTProtocolInformation fills the backing field
            // directly without notification.
            set
            {
                _uartProtocolInformation = value;
                this.RaisePropertyChanged(vm => vm.UARTSettings);
            }
        }

        /// <summary>
        /// Настройки текущего НК
        /// </summary>
        private List<ParameterInformation> _networkProtocolInformation;
        /// <summary>
        /// Настройки текущих UART портов НК
        /// </summary>
        private List<ParameterInformation> _uartProtocolInformation;
        private IPAddress _defaultIpAddress;
        /// <summary>
        /// Set by Cancel so that a later WindowClosing call returns at once instead of storing the
        /// settings into the project a second time.
        /// </summary>
        private bool _wasClosingHandled;
        /// <summary>
        /// Set at the end of SelectRoutingRecords. Once it is true, IsLoadedFromProject returns
        /// false, and LoadInfoFromProject stops before replacing the routing table.
        /// </summary>
        private bool _wasLoadedAlready;
        private string _selectedMode;
        private string _selectedProtocol;
        /// <summary>
        /// Maps each mode string to the async method that writes that mode's configuration; SetMode
        /// invokes the entry for SelectedMode.
        /// </summary>
        private Dictionary<string, SetConfiguration> _universalGatewayConfiguration;
        private delegate Task SetConfiguration();
        private Dictionary<string, string> _imagePaths;
        private Dictionary<string, RouteProtocolConversion> _routeProtocols;
        private Dictionary<Enum, string> _universalGatewayModesDictionary;
        /// <summary>
        /// Routing table model. It is filled from the device routes or from project info, rebuilt
        /// from Routes on close and on Apply, and stored into the project by AddInfoToProject.
        /// </summary>
        private IRoutingTable _routingTable;
        /// <summary>
        /// Zero-based index in Routes of the most recently added route;
        /// CheckCollectionForDuplicates flags the route at this index.
        /// </summary>
        private int _lastAddedPosition;
        /// <summary>
        /// Route counter kept apart from Routes.Count. AddRoute raises it after Add and DeleteRoute
        /// lowers it after Remove, so during a removal's change event it exceeds Routes.Count;
        /// CheckCollectionForDuplicates uses that to skip removals.
        /// </summary>
        private int _routesCount;
        /// <summary>
        /// One-shot skip flag. Duplicate handling sets it right before writing a route's error
        /// state; the next FindDuplicates call clears it and returns, so change events raised by
        /// those writes do not start another check.
        /// </summary>
        private bool _wasMessageSetted;

        /// <summary>
        /// Вычисленный адрес первого слейва
        /// </summary>
        private IPAddress DefaultIpAddress 
        {
            get
            {
                return _defaultIpAddress;
            }
            set
            {
                var address = BitConverter.GetBytes(BitConverter.ToUInt32(IPAddress.Parse(value.ToString()).GetAddressBytes().Reverse().ToArray(), 0) + 1);
                _defaultIpAddress = new IPAddress(address.Reverse().ToArray());
            }
        }

        /// <summary>
        /// Выбранный протокол преобразования
        /// </summary>
        public string SelectedProtocol
        {
            get
            {
                return _selectedProtocol;
            }
            set
            {
                // Only a real change from an earlier non-null value marks the project as changed,
                // so the first assignment during construction does not.
                if (_selectedProtocol != null && _selectedProtocol != value)
                {
                    Project.RefreshLastChangesTime();
                }
                _selectedProtocol = value;
            }
        }

        /// <summary>
        /// Выбранный режим работы
        /// </summary>
        public string SelectedMode
        {
            get
            {
                return _selectedMode;
            }
            set
            {
                // Same rule as SelectedProtocol: the first assignment during loading leaves the
                // project's change time alone.
                if (_selectedMode != null && _selectedMode != value)
                {
                    Project.RefreshLastChangesTime();
                }
                _selectedMode = value;

                // The value must be one of the two mode strings registered in
                // InitializeDictionaries, and these dictionaries must already exist; the lookups
                // throw for null or any other key.
                MasterImage = _imagePaths[_selectedMode];
                CollapseAllPanels();
                _netSettingsPanelsVisibilities[_selectedMode].Invoke(Visibility.Visible);
                SelectedProtocolVisibility = _selectedProtocolVisibility[_selectedMode];
                // Ethernet master mode writes one fixed record and ignores Routes, so route errors
                // never block Apply there. In RS485 mode, Apply stays enabled only while no route
                // has an error.
                if (_selectedMode == Resources.UniversalGateway_MasterEthernet)
                {
                    AcceptSettingsButtonIsEnabled = true;
                }
                else
                {
                    AcceptSettingsButtonIsEnabled = !IsThereAnyError();
                }
                this.RaisePropertyChanged(vm => vm.SelectedMode);
            }
        }

        /// <summary>
        /// Leaves every dictionary, Routes and the device unset, so members that use them need the
        /// other constructor.
        /// </summary>
        public UniversalGatewayViewModel()
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="device">Устройство</param>
        /// <param name="notificationService">Сервис, управляющий уведомлениями</param>
        /// <param name="project">Проект, в котором находится устройства</param>
        public UniversalGatewayViewModel(DeviceViewModel device, INotificationService notificationService, Project project)
        {
            UniversalGatewayPropertiesManager.Deserialize();
            DuplicateRoutes = new ObservableCollection<UARTMasterRoute>();
            NotificationService = notificationService;
            Device = device.Device;
            DeviceVm = device;
            Project = project;
            AllowNewItemRow = true;
            UniversalGatewayModes = new List<string>
            {
                Resources.UniversalGateway_MasterEthernet,
                Resources.UniversalGateway_MasterRS485
            };
            UniversalGatewayProtocols = new List<string>
            {
                Resources.UniversalGateway_RtuTxt,
                Resources.UniversalGateway_AsciiTxt
            };

            // Derives the default first-slave address from the device's current IP before any
            // default route is built; GetNetworkProtocolInformation repeats this on the device
            // path.
            SetDefaultIpAddress();
            // Must run before anything sets SelectedMode, because the mode setter and
            // GetGatewayMode look up these dictionaries.
            InitializeDictionaries(Device);
            // Saved project info takes priority. When the device already holds a
            // UniversalGatewayInfo, all settings come from it. Otherwise they come from
            // DeviceInformationManager, and the protocol defaults to the first list entry, RTU.
            if (IsLoadedFromProject())
            {
                LoadInfoFromProject();
            }
            else
            {
                DeviceName = Device.DeviceName + " " + Device.DeviceCommunication.AdditionalInfo;
                DeviceShortName = Device.DeviceName;

                GetDeviceInformation();

                SelectedProtocol = UniversalGatewayProtocols.FirstOrDefault();
            }
        }

        private void InitializeDictionaries(Device device)
        {

            _netSettingsPanelsVisibilities = new Dictionary<string, SetVisibility>()
            {
                {Resources.UniversalGateway_MasterEthernet, vis => {IsMasterEthernetPanelVisible = vis;} },
                {Resources.UniversalGateway_MasterRS485, vis => {IsMasterRS485PanelVisible = vis;} },
            };

            _selectedProtocolVisibility = new Dictionary<string, Visibility>()
            {
                {Resources.UniversalGateway_MasterEthernet, Visibility.Visible },
                {Resources.UniversalGateway_MasterRS485, Visibility.Collapsed }
            };

            _masterMode = new Dictionary<string, ushort>()
            {
                {Resources.UniversalGateway_MasterEthernet, 0 },
                {Resources.UniversalGateway_MasterRS485, 1 }
            };

            _universalGatewayConfiguration = new Dictionary<string, SetConfiguration>
            {
                {Resources.UniversalGateway_MasterRS485, SetUARTMasterConfiguration},
                {Resources.UniversalGateway_MasterEthernet, SetEthernetMasterConfiguration}
            };

            _imagePaths = new Dictionary<string, string>
            {
                {Resources.UniversalGateway_MasterRS485, FenleLix.Brand.Properties.Resources.MKON_MasterRS485},
                {Resources.UniversalGateway_MasterEthernet, FenleLix.Brand.Properties.Resources.MKON_MasterEthernet}
            };

            _routeProtocols = new Dictionary<string, RouteProtocolConversion>
            {
                {Resources.UniversalGateway_RtuTxt, RouteProtocolConversion.RTU },
                {Resources.UniversalGateway_AsciiTxt, RouteProtocolConversion.ASCII },
            };

            // Expects at least two available modes: the first maps to Ethernet master and the
            // second to RS485 master. GetGatewayMode translates the device's mode through this
            // map, so a value outside these two keys throws there.
            var modes = DeviceInformationManager.GetAvailableModes(device);
            _universalGatewayModesDictionary = new Dictionary<Enum, string>
            {
                {modes[0], Resources.UniversalGateway_MasterEthernet },
                {modes[1], Resources.UniversalGateway_MasterRS485 }
            };
        }

        /// <summary>
        /// Скрывает все панели
        /// </summary>
        private void CollapseAllPanels()
        {
            foreach (var item in _netSettingsPanelsVisibilities)
            {
                _netSettingsPanelsVisibilities[item.Key].Invoke(Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Подучение информации об устройстве
        /// </summary>
        private void GetDeviceInformation()
        {
            // Order matters. The routes count is read before GetGatewayRoutes, which uses it as
            // the loop bound, and before SelectRoutingRecords, which compares Routes.Count against
            // it. GetGatewayMode sets SelectedMode while Routes is still null, so its error check
            // reports none until SelectRoutingRecords recomputes it.
            GetNetworkProtocolInformation();
            GetUARTProtocolInformation();
            GetRoutesCount();
            GetGatewayMode();
            GetGatewayRoutes();
            SelectRoutingRecords();
        }

        /// <summary>
        /// Определяет информацию о настройках протоклов с устройства
        /// </summary>
        private void GetNetworkProtocolInformation()
        {
            _networkProtocolInformation = new List<ParameterInformation>();
            _networkProtocolInformation.AddRange(DeviceInformationManager.GetEthernetProtocolInformation(Device));
            SetDefaultIpAddress();
        }

        private void SetDefaultIpAddress()
        {
            var currAddress = DeviceInformationManager.GetCurrentIpAddress(Device);
            DefaultIpAddress = currAddress != null ? IPAddress.Parse(currAddress) : IPAddress.Parse("0.0.0.0");
        }

        /// <summary>
        /// Определяет информацию о настройках UART с устройства
        /// </summary>
        private void GetUARTProtocolInformation()
        {
            _uartProtocolInformation = new List<ParameterInformation>();
            _uartProtocolInformation.AddRange(DeviceInformationManager.GetUartProtocolInformation(Device));
        }

        /// <summary>
        /// Определяет количество записей на устройстве
        /// </summary>
        private void GetRoutesCount()
        {
            // Upper limit for Routes; it drives the Add button, AllowNewItemRow and the
            // empty-index setup of the routing table.
            MaxDevicesCount = DeviceInformationManager.GetRoutesCount(Device);
        }

        /// <summary>
        /// Определяет режим работы устройства
        /// </summary>
        private void GetGatewayMode()
        {
            // The device's mode value is translated to one of the two mode strings, which runs the
            // full SelectedMode setter: image, panels and Apply state.
            SelectedMode = _universalGatewayModesDictionary[DeviceInformationManager.GetGatewayMode(Device)];
        }
        /// <summary>
        /// Определяет маршруты устройства
        /// </summary>
        private void GetGatewayRoutes()
        {
            var routes = DeviceInformationManager.GetGatewayRoutes(Device);
            _routingTable = new RoutingTable();
            // Runs MaxDevicesCount + 1 times, over indexes 0 through MaxDevicesCount, so the
            // returned routes need at least that many entries. Each non-empty entry becomes a
            // record keyed by its index, and each empty one is registered as an empty index. With
            // MaxDevicesCount 4, indexes 0 to 4 are examined.
            for (int i = 0; i < MaxDevicesCount + 1; i++)
            {
                if (!Helper.IsEmpty(routes[i]))
                {
                    _routingTable.AddRecord(RoutingTableRecordFactory.Create(routes[i], i));
                }
                else
                {
                    _routingTable.AddEmptyIndex(i);
                }
            }
        }

        /// <summary>
        /// Добавление информации в проект
        /// </summary>
        private void AddInfoToProject()
        {
            // A fresh info object is built from the current state each time: mode, protocol, route
            // limit, both protocol setting lists and the routing table.
            UniversalGatewayInfo info = new UniversalGatewayInfo();
            info.AddItem(new GatewayMode() { SelectedMode = SelectedMode});
            info.AddItem(new GatewayProtocolConversion() { SelectedProtocol = SelectedProtocol });
            info.AddItem(new GatewayRoutes() { RoutesCount = MaxDevicesCount });
            info.AddItem(new EthernetProtocolInformation() { Info = _networkProtocolInformation });
            info.AddItem(new UARTProtocolInformation() { Info = _uartProtocolInformation });
            info.AddItem(_routingTable as IDeviceAdvancedInfoItem);
            // An existing UniversalGatewayInfo is replaced in place, keeping its position in the
            // list. Otherwise one is appended, and an empty list is first swapped for a new one.
            var advancedInfoIndex = Device.DeviceAdvancedInfos.FindIndex(item => item is UniversalGatewayInfo);
            if (advancedInfoIndex == -1 )
            {
                if (Device.DeviceAdvancedInfos.Count <1)
                {
                    Device.DeviceAdvancedInfos = new List<IDeviceAdvancedInfo>();
                }
                Device.DeviceAdvancedInfos.Add(info);
            }
            else
            {
                Device.DeviceAdvancedInfos[advancedInfoIndex] = info;
            }
        }

        /// <summary>
        /// Определяет, не было ли уже загружено окно
        /// </summary>
        /// <returns></returns>
        private bool IsLoadedFromProject()
        {
            // After the first load this always answers false, so project info is no longer treated
            // as the source.
            if (_wasLoadedAlready)
            {
                return false;
            }
            return Device.DeviceAdvancedInfos.Any(item => item is UniversalGatewayInfo);
        }

        /// <summary>
        /// Получение информации о настройках НК из проекта
        /// </summary>
        private void LoadInfoFromProject()
        {
            // Every value is read through null-conditional lookups. A missing entry leaves the
            // protocol and setting lists null and MaxDevicesCount at 0, and a missing mode hands
            // null to the SelectedMode setter, whose lookups need a mode string.
            var info = Device.DeviceAdvancedInfos.FirstOrDefault(item => item is UniversalGatewayInfo);

            DeviceName = Device.DeviceName + " " + Device.DeviceCommunication.AdditionalInfo;
            DeviceShortName = Device.DeviceName;
            SelectedMode = (info?.Settings.FirstOrDefault(item => item is GatewayMode) as GatewayMode)?.SelectedMode;
            SelectedProtocol = (info?.Settings.FirstOrDefault(item => item is GatewayProtocolConversion) as GatewayProtocolConversion)?.SelectedProtocol;
            MaxDevicesCount = (info?.Settings.FirstOrDefault(item => item is GatewayRoutes) as GatewayRoutes)?.RoutesCount ?? default(int);
            NetworkSettings = (info?.Settings.FirstOrDefault(item => item is EthernetProtocolInformation) as EthernetProtocolInformation)?.Info.ToList();
            UARTSettings = (info?.Settings.FirstOrDefault(item => item is UARTProtocolInformation) as UARTProtocolInformation)?.Info.ToList();

            if(info != null)
            {
                // Only an item whose runtime type is exactly RoutingTable is taken. Without one,
                // _routingTable and Routes remain unset.
                if (info.Settings.Any(item => item?.GetType() ==  typeof(RoutingTable)))
                {
                    if (_wasLoadedAlready)
                    {
                        return;
                    }
                    _routingTable = info.Settings.FirstOrDefault(item => item?.GetType() == typeof(RoutingTable)) as IRoutingTable;
                    SelectRoutingRecords();
                }
            }
        }

        /// <summary>
        /// Обрабатывает закрытие окна
        /// </summary>
        public void WindowClosing()
        {
            // Cancel sets the flag before closing the dialog, so a closing event raised by that
            // Close does not store the settings again.
            if (_wasClosingHandled)
            {
                return;
            }

            CloseCurrentWindow();
        }

        /// <summary>
        /// Обрабатывает нажатие на кнопку Отмена
        /// </summary>
        public void Cancel()
        {
            // Cancel still stores the edited routes and settings into the project through
            // CloseCurrentWindow; it writes nothing to the device. The flag is set before Close so
            // WindowClosing returns early.
            CloseCurrentWindow();
            _wasClosingHandled = true;
            ((ICurrentWindowService)this.GetService<ICurrentDialogService>()).Close();
        }

        /// <summary>
        /// Закрыть текущее
        /// </summary>
        private void CloseCurrentWindow()
        {
            // Routes is null when no routing table was loaded; in that case the routing table is
            // stored unchanged.
            if (Routes != null)
            {
                GetCurrentSettings();
            }

            AddInfoToProject();
        }

        /// <summary>
        /// Получение из текущих настроек таблицы
        /// </summary>
        private void GetCurrentSettings()
        {
            // Rebuilds the routing table from Routes without touching the device. Routes take
            // positions 1, 2, 3 and so on in collection order, matching the positions
            // WriteUARTMasterRecord uses on Apply.
            _routingTable.ClearRecords();
            _routingTable.ClearSelection();
            _routingTable.InitEmptyIndexes(MaxDevicesCount);
            int index = 1;
            foreach (var route in Routes)
            {
                CreateRecord(route, index);
                index++;
            }
        }
        /// <summary>
        /// Создает новую запись маршрутизации и добавляет в таблицу маршрутизации
        /// </summary>
        /// <param name="route"></param>
        /// <param name="index"></param>
        private void CreateRecord(UARTMasterRoute route, int index)
        {
            // The interface index for the route's type comes from the device's gateway service;
            // its text is hex-converted before the record is built, as in WriteUARTMasterRecord.
            var type = RouteInterfaceInFactory.Create(Device.DeviceCommunication.GetService<IUniversalGatewayService>(), DeviceShortName, route.GetType());//Индекс интерфейса
            var interfaceIn = type;
            // Port index 0 and the fixed protocol match what WriteUARTMasterRecord writes
            // (UARTPort is also 0), so the stored record agrees with what Apply sends.
            var portIn = 0;//Индекс порта интерфейса
            var protocol = RouteProtocolConversion.MODBUS_RTU_RTU_TCP;
            var comment = route.Comment;
            var position = index;//Позиция записи в таблице маршрутизации

            // The outgoing side uses the route's own IP address and port. Its IsDuplicateError
            // flag is stored with the record, and SelectRoutingRecords restores it after a project
            // reload.
            IRoutingTableRecord newRecord = RoutingTableRecordFactory.Create(typeof(UARTMasterRoute), RouteInterfaceFactory.Create(HexConverter.ToHexString(interfaceIn.ToString())),
                new RoutePort(HexConverter.ToHexString(portIn.ToString())), route.SlaveAddressIn, route.IpAddress, route.Port,
            route.SlaveAddressOut, protocol, comment, position, route.IsDuplicateError);
            // Marks the position as used, drops one empty index and adds the record, the same
            // bookkeeping the device-writing methods perform.
            _routingTable.AddSelection(position);
            _routingTable.DeleteEmptyIndex();
            _routingTable.AddRecord(newRecord);
        }

        /// <summary>
        /// Обрабатывает нажатие на кнопку Применить
        /// </summary>
        public async Task AcceptSettings()
        {
            // Analytics is sent and awaited first. The device view model is then marked busy, and
            // all four buttons stay disabled until the write finishes.
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Gateway, Resources.UniversalGateway_AcceptTitle);
            DeviceVm.IsBusy = true;
            AcceptSettingsButtonIsEnabled = false;
            CancelButtonIsEnabled = false;
            AddDeviceButtonIsEnabled = false;
            DeleteDeviceButtonIsEnabled = false;
            try
            {
                await SetMode();
            }
            catch (Configurer.CommonObjects.Exceptions.DeviceOfflineException)
            {
                // Only DeviceOfflineException is handled here. The buttons and busy state are
                // restored, nothing is stored in the project, and an error notification names the
                // device.
                AcceptSettingsButtonIsEnabled = true;
                AddDeviceButtonIsEnabled = Routes.Count < MaxDevicesCount;
                CancelButtonIsEnabled = true;
                DeleteDeviceButtonIsEnabled = true;
                DeviceVm.IsBusy = false;
                await NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.UniversalGateway_ErrorOnApplyingSettingsTitle,
                string.Format(Resources.UniversalGateway_ErrorOnApplyingSettings, DeviceName), false)).ShowAsync();
                return;
            }
            AcceptSettingsButtonIsEnabled = true;
            CancelButtonIsEnabled = true;
            // Add stays disabled once Routes has reached MaxDevicesCount; with a limit of 8 and 8
            // routes it remains off.
            AddDeviceButtonIsEnabled = Routes.Count < MaxDevicesCount;
            DeleteDeviceButtonIsEnabled = true;
            DeviceVm.IsBusy = false;
            // The project is updated only after the device write completes.
            AddInfoToProject();
            await NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.UniversalGateway_SuccessOnApplyingSettingsTitle,
                string.Format(Resources.UniversalGateway_SuccessOnApplyingSettings, DeviceName), true)).ShowAsync();
        }

        /// <summary>
        /// Вызывает метод записи настроек в устройство в соответствии с выбранным режимом работы
        /// </summary>
        private async Task SetMode()
        {
            // Picks SetEthernetMasterConfiguration or SetUARTMasterConfiguration by the current
            // mode string.
            await _universalGatewayConfiguration[SelectedMode].Invoke();
        }

        /// <summary>
        /// Применяет конфигурацию режима работы EthernetMaster
        /// </summary>
        /// <returns></returns>
        private async Task SetEthernetMasterConfiguration()
        {
            // In both modes, the mode is written before the routing table.
            await SetMasterConfiguration();
            await UpdateRoutingTableEthernetMaster();
        }

        /// <summary>
        /// Применяет конфигурацию режима работы UARTMaster
        /// </summary>
        /// <returns></returns>
        private async Task SetUARTMasterConfiguration()
        {
            await SetMasterConfiguration();
            await UpdateRoutingTableUARTMaster();
        }

        /// <summary>
        /// Записывает режим работы
        /// </summary>
        /// <returns></returns>
        private async Task SetMasterConfiguration()
        {
            // Writes the number that _masterMode gives for the current mode.
            await Device.DeviceCommunication.GetService<IUniversalGatewayService>().SetMasterConfiguration(_masterMode[SelectedMode]);
        }

        /// <summary>
        /// Записывает таблицу маршрутизации для EthernetMaster
        /// </summary>
        private async Task UpdateRoutingTableEthernetMaster()
        {
            // The local table is cleared and its empty indexes reset before writing, so
            // ClearRestRecords afterwards blanks every position this record did not take.
            ClearTable();
            // Ethernet master mode ignores Routes and writes exactly one record, at position 1.
            await WriteEthernetMasterRecord(DefaultSlaveAddress);
            await ClearRestRecords();
        }

        /// <summary>
        /// Записывает необходимые маршруты для EthernetMaster
        /// </summary>
        /// <param name="index">Позиция</param>
        private async Task WriteEthernetMasterRecord(int index)
        {
            var service = Device.DeviceCommunication.GetService<IUniversalGatewayService>();
            var interfaceIn = RouteInterfaceInFactory.Create(service, DeviceShortName, typeof(EthernetMasterRoute));//Индекс интерфейса
            // The incoming and outgoing sides get fixed slave-ID markers from RouteSlaveIdFactory,
            // not addresses from any route.
            var slaveAddressIn = RouteSlaveIdFactory.Create("G");
            var interfaceOut = RouteInterfaceInFactory.Create(service, DeviceShortName, typeof(UARTMasterRoute));//Индекс интерфейса исходящего устройства
            var slaveAddressOut = RouteSlaveIdFactory.Create("S");
            // SelectedProtocol must be the RTU or ASCII text; this is the only place it affects
            // what is written.
            var protocol = _routeProtocols[SelectedProtocol];
            var comment = new RouteComment(string.Empty);
            var position = index;//Позиция записи в таблице маршрутизации

            // The incoming and outgoing interfaces are both converted to text and hex before use,
            // and both ports are "0".
            IRoutingTableRecord newRecord = RoutingTableRecordFactory.Create(typeof(UARTMasterRoute), RouteInterfaceFactory.Create(HexConverter.ToHexString(interfaceIn.ToString())),
                new RoutePort("0"), slaveAddressIn, RouteInterfaceFactory.Create(HexConverter.ToHexString(interfaceOut.ToString())), new RoutePort("0"),
                slaveAddressOut, protocol, comment, position, false);
            // The record is written to the device first, and the local table is updated only after
            // that write completes, so a failed write leaves this record out of the table.
            await service.WriteRoutingTableRecord(newRecord.ToString(), position);
            _routingTable.AddSelection(position);
            _routingTable.DeleteEmptyIndex();
            _routingTable.AddRecord(newRecord);
        }

        /// <summary>
        /// Записывает таблицу маршрутизации для UARTMaster
        /// </summary>
        private async Task UpdateRoutingTableUARTMaster()
        {
            ClearTable();
            // Routes are written one at a time in collection order at positions 1 to n, each write
            // awaited before the next. With three routes, positions 1, 2 and 3 are written, and
            // ClearRestRecords then blanks the remaining empty indexes.
            int index = 1;
            foreach (var route in Routes)
            {
                await WriteUARTMasterRecord(route, index);
                index++;
            }

            await ClearRestRecords();
        }

        /// <summary>
        /// Записывает необходимые маршруты для UARTMaster
        /// </summary>
        /// <param name="route"></param>
        /// <param name="index">Позиция</param>
        private async Task WriteUARTMasterRecord(UARTMasterRoute route, int index)
        {
            var service = Device.DeviceCommunication.GetService<IUniversalGatewayService>();
            // The interface index depends only on the route type, so every record in this mode
            // gets the same incoming interface.
            var type = RouteInterfaceInFactory.Create(service, DeviceShortName, route.GetType());//Индекс интерфейса
            var interfaceIn = type;//Индекс интерфейса
            var portIn = UARTPort;//Индекс порта интерфейса
            var protocol = RouteProtocolConversion.MODBUS_RTU_RTU_TCP;
            var comment = route.Comment;
            var position = index;//Позиция записи в таблице маршрутизации

            IRoutingTableRecord newRecord = RoutingTableRecordFactory.Create(typeof(UARTMasterRoute), RouteInterfaceFactory.Create(HexConverter.ToHexString(interfaceIn.ToString())),
                new RoutePort(HexConverter.ToHexString(portIn.ToString())), route.SlaveAddressIn, route.IpAddress, route.Port,
                route.SlaveAddressOut, protocol, comment, position, route.IsDuplicateError);
            await service.WriteRoutingTableRecord(newRecord.ToString(), position);
            _routingTable.AddSelection(position);
            _routingTable.DeleteEmptyIndex();
            _routingTable.AddRecord(newRecord);
        }

        /// <summary>
        /// Очищает таблицу маршрутизации
        /// </summary>
        private void ClearTable()
        {
            _routingTable.ClearRecords();
            _routingTable.ClearSelection();
            _routingTable.InitEmptyIndexes(MaxDevicesCount);
        }

        /// <summary>
        /// Очищает пустые маршруты
        /// </summary>
        private async Task ClearRestRecords()
        {
            // Writes an empty record string to each index still marked empty, clearing those slots
            // on the device.
            for (int i = 0; i < _routingTable.EmptyItemsCount; i++)
            {
                var index = _routingTable.GetEmptyIndexByPosition(i);
                await Device.DeviceCommunication.GetService<IUniversalGatewayService>().WriteRoutingTableRecord("", index);
            }
        }

        private void SelectRoutingRecords()
        {
            // Rebuilds Routes from scratch: the selection and counters are reset, and a new
            // collection is subscribed before any Add. Each added route therefore gets a
            // PropertyChanged handler and passes through the duplicate check.
            _routingTable.ClearSelection();
            _routesCount = 0;
            _lastAddedPosition = -1;
            Routes = new ObservableCollection<UARTMasterRoute>();
            Routes.CollectionChanged += OnCollectionChanged;
            // Only long records whose outgoing interface is an IP address become routes. Other
            // records stay in the table but are neither shown nor selected.
            foreach (var record in _routingTable.Records.Cast<IRoutingTableRecord>().Where(item => item is RoutingTableLongRecord).Select(item => item as RoutingTableLongRecord).ToList().Where(item => item.InterfaceOut.GetType() == typeof(RouteIpAddress)).ToList())
            {
                _routesCount++;
                // The counters are raised before Add. During the collection-change event,
                // _routesCount therefore equals Routes.Count and _lastAddedPosition points at the
                // route being added, which lets CheckCollectionForDuplicates re-flag routes stored
                // with IsDuplicateError.
                _lastAddedPosition++;
                // Stored ids are converted back to hex text for the factory. The DataTemplate
                // names tell the view which template to use for each side.
                var slaveIdIn = RouteSlaveIdFactory.Create(HexConverter.ToHexString(record.SlaveIdIn.Value));
                slaveIdIn.DataTemplate = "RouteSlaveIdInTemplate";
                var slaveIdOut = RouteSlaveIdFactory.Create(HexConverter.ToHexString(record.SlaveIdOut.Value));
                slaveIdOut.DataTemplate = "RouteSlaveIdOutTemplate";
                Routes.Add(new UARTMasterRoute
                {
                    SlaveAddressIn = slaveIdIn,
                    IpAddress = RouteInterfaceFactory.Create(record.InterfaceOut.Value),
                    Port = RoutePortFactory.Create(HexConverter.ToHexString(record.PortOut.Value)),
                    SlaveAddressOut = slaveIdOut,
                    IsDuplicateError = record.IsDuplicateError,
                    Comment = record.Comment
                });
                // The record's own table position is marked as selected, because positions come
                // from the table rather than from the order in Routes.
                _routingTable.AddSelection(record.Position);
            }
            // An empty table still gets one default route, with slave 1 on both sides, the derived
            // default IP and the default port, so the editor never starts empty.
            if (Routes.Count < 1)
            {
                _routesCount++;
                _lastAddedPosition++;
                var slaveIdIn = RouteSlaveIdFactory.Create(DefaultSlaveAddress.ToString());
                slaveIdIn.DataTemplate = "RouteSlaveIdInTemplate";
                var slaveIdOut = RouteSlaveIdFactory.Create(DefaultSlaveAddress.ToString());
                slaveIdOut.DataTemplate = "RouteSlaveIdOutTemplate";
                Routes.Add(new UARTMasterRoute
                {
                    SlaveAddressIn = slaveIdIn,
                    IpAddress = RouteInterfaceFactory.Create(DefaultIpAddress.ToString()),
                    Port = RoutePortFactory.Create(DefaultPort),
                    SlaveAddressOut = slaveIdOut,
                    Comment = new RouteComment(string.Empty)
                });
            }
            RecalculateIndexes();
            AddDeviceButtonIsEnabled = Routes.Count < MaxDevicesCount;
            // Routes holds at least one item here, so Last does not throw.
            CurrentItem = Routes.Last();
            SelectedItem = CurrentItem;
            AcceptSettingsButtonIsEnabled = !IsThereAnyError();
            _wasLoadedAlready = true;
        }

        private void RecalculateIndexes()
        {
            // Index is 1-based and follows collection order; after the second of three routes is
            // deleted, the former third becomes 2.
            for (int i = 0; i < Routes.Count; i++)
            {
                Routes[i].Index = i + 1;
            }
        }

        /// <summary>
        /// Обрабатывает нажатие на кнопку добавления записи маршрутизации
        /// </summary>
        public void AddRoute()
        {
            if (!AllowNewItemRow)
            {
                return;
            }

            // A new route continues from the last one: AddressesGenerator derives its incoming
            // slave address and IP from that route, while the outgoing address resets to 1 and the
            // port to the default.
            if (Routes.Count > 0)
            {
                var slaveIdIn = RouteSlaveIdFactory.Create(AddressesGenerator.GetNextSlaveAddressIn(Routes.Last()));
                slaveIdIn.DataTemplate = "RouteSlaveIdInTemplate";
                var slaveIdOut = RouteSlaveIdFactory.Create(DefaultSlaveAddress.ToString());
                slaveIdOut.DataTemplate = "RouteSlaveIdOutTemplate";
                Routes.Add(new UARTMasterRoute
                {
                    SlaveAddressIn = slaveIdIn,
                    IpAddress = RouteInterfaceFactory.Create(AddressesGenerator.GetNextIpAddress(Routes.Last())),
                    Port = RoutePortFactory.Create(DefaultPort),
                    SlaveAddressOut = slaveIdOut,
                    Comment = new RouteComment(string.Empty)
                });
            }
            else
            {
                var slaveIdIn = RouteSlaveIdFactory.Create(DefaultSlaveAddress.ToString());
                slaveIdIn.DataTemplate = "RouteSlaveIdInTemplate";
                var slaveIdOut = RouteSlaveIdFactory.Create(DefaultSlaveAddress.ToString());
                slaveIdOut.DataTemplate = "RouteSlaveIdOutTemplate";
                Routes.Add(new UARTMasterRoute
                {
                    SlaveAddressIn = slaveIdIn,
                    IpAddress = RouteInterfaceFactory.Create(DefaultIpAddress.ToString()),
                    Port = RoutePortFactory.Create(DefaultPort),
                    SlaveAddressOut = slaveIdOut,
                    Comment = new RouteComment(string.Empty)
                });
            }
            // _routesCount is raised only after Add, so during the change event it is one below
            // Routes.Count, and CheckCollectionForDuplicates runs.
            _lastAddedPosition = Routes.Count - 1;
            _routesCount++;
            RecalculateIndexes();
            // Reaching the limit closes both gates; with MaxDevicesCount 4, adding the fourth
            // route turns AllowNewItemRow and the Add button off.
            AllowNewItemRow = Routes.Count < MaxDevicesCount;
            AddDeviceButtonIsEnabled = Routes.Count < MaxDevicesCount;
            DeleteDeviceButtonIsEnabled = Routes.Count > 0;
            CurrentItem = Routes.Last();
            SelectedItem = CurrentItem;
            Project.RefreshLastChangesTime();
        }
        /// <summary>
        /// Обрабатывает нажатие на кнопку удаления записи маршрутизации
        /// </summary>
        public void DeleteRoute(object route)
        {
            if (route != null)
            {
                // The route leaves DuplicateRoutes before it leaves the collection, so no stale
                // entry remains.
                if (DuplicateRoutes.Contains(route as UARTMasterRoute))
                {
                    DuplicateRoutes.Remove(route as UARTMasterRoute);
                }
                // During the removal event, _routesCount still holds the old count, which exceeds
                // Routes.Count, so CheckCollectionForDuplicates skips. The handler also detaches
                // the route's PropertyChanged handler.
                Routes.Remove(route as UARTMasterRoute);
            }
            _routesCount--;
            RecalculateIndexes();
            // Removing a route always leaves room below the limit, so both add gates reopen.
            AllowNewItemRow = true;
            AddDeviceButtonIsEnabled = true;
            DeleteDeviceButtonIsEnabled = Routes.Count > 0;
            // A route that was flagged only because it matched the removed one loses its flag
            // here, before Apply is re-evaluated.
            ClearResolvedDuplicates();
            AcceptSettingsButtonIsEnabled = !IsThereAnyError();
            if (Routes.Count > 0)
            {
                SelectedItem = CurrentItem;
            }
            Project.RefreshLastChangesTime();
        }



        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	    {
		    // Handlers are attached to added routes before the duplicate check, and the collection
		    // itself arrives as sender, so FindDuplicates takes the collection branch.
		    Items_CollectionChanged(e);
		    FindDuplicates(sender);
        }

	    private void Items_CollectionChanged(NotifyCollectionChangedEventArgs e)
	    {
		    // Each item is cast to INotifyPropertyChanged, so routes placed in Routes must
		    // implement it. Removed routes are detached, so later edits to them no longer reach
		    // this view model.
		    if (e.OldItems != null)
		    {
			    foreach (object item in e.OldItems)
			    {
				    ((INotifyPropertyChanged)item).PropertyChanged -= Item_PropertyChanged;
			    }
		    }

		    if (e.NewItems != null)
		    {
			    foreach (object item in e.NewItems)
			    {
				    ((INotifyPropertyChanged)item).PropertyChanged += Item_PropertyChanged;
			    }
		    }
	    }

	    private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
	    {
		    // Any property change on a route marks the project as changed, including changes made
		    // by the duplicate check itself.
		    Project.RefreshLastChangesTime();
            FindDuplicates(sender);
        }

        private void FindDuplicates(object sender)
        {
            // If the previous step set a route's error state, this call is consumed: the flag is
            // cleared and no check runs.
            if (_wasMessageSetted)
            {
                _wasMessageSetted = false;
                return;
            }
            // A route as sender means an edit to that route; anything else comes from the
            // collection-change path.
            if (sender is UARTMasterRoute)
            {
                CheckRouteForDuplicates(sender);
            }
            else
            {
                CheckCollectionForDuplicates(sender);
            }
        }

        private void CheckRouteForDuplicates(object sender)
        {
            var currentRoute = sender as UARTMasterRoute;
            // Routes count as duplicates when IP, port, incoming and outgoing slave addresses all
            // match; only groups with more than one route qualify.
            var isDuplicate = false;
            //LINQ, достаем одинаковые маршруты
            var duplicateRoutes = Routes?.GroupBy(routeItem => new
                                            {
                                                IP = routeItem.IpAddress.Value,
                                                Port = routeItem.Port.Value,
                                                In = routeItem.SlaveAddressIn.Value,
                                                Out = routeItem.SlaveAddressOut.Value
                                            })
                                           .Where(group => group.Count() > 1);
            //Если есть одинаковые, проверяем, текущий ли это маршрут
            if (duplicateRoutes != null)
            {
                foreach (var group in duplicateRoutes)
                {
                    isDuplicate = group.Contains(currentRoute);
                    if (isDuplicate)
                    {
                        break;
                    }
                }
            }
            //Если текущий - ошибка!
            //Если нет - проверяем, не было ли ранее введено маршрута, ошибочного, именно на нем, если так - удаляем из проблемных и обновляем поля ошибки
            if (isDuplicate)
            {
                _wasMessageSetted = true;
                currentRoute.IpAddress.SetErrorMessage(Resources.UniversalGateway_IpAddressConflict);
                currentRoute.IsDuplicateError = true;
                // This guard keeps a route that is flagged twice from appearing twice in
                // DuplicateRoutes.
                if (!DuplicateRoutes.Contains(currentRoute))
                {
                    DuplicateRoutes.Add(currentRoute);
                }
            }
            else
            {
                if (currentRoute.IsDuplicateError)
                {
                    _wasMessageSetted = true;
                    // Clearing sets an empty error message, which IsThereAnyError treats as no IP
                    // error.
                    currentRoute.IpAddress.SetErrorMessage(string.Empty);
                    currentRoute.IsDuplicateError = false;
                    DuplicateRoutes.Remove(currentRoute);
                }
                // The route it matched before may be flagged even when this one was not.
                ClearResolvedDuplicates();
            }
            // Apply is re-evaluated after every route check.
            AcceptSettingsButtonIsEnabled = !IsThereAnyError();
        }

        /// <summary>
        /// Снимает признак дублирования с маршрутов, у которых больше нет совпадающей пары
        /// </summary>
        private void ClearResolvedDuplicates()
        {
            // The flagged routes are copied to a list first because the loop changes their flags.
            // A flag is cleared only when no other route has all four values equal; object.Equals
            // treats two nulls as equal.
            foreach (var route in Routes.Where(item => item.IsDuplicateError).ToList())
            {
                if (!Routes.Any(other => !ReferenceEquals(other, route)
                    && object.Equals(other.IpAddress.Value, route.IpAddress.Value)
                    && object.Equals(other.Port.Value, route.Port.Value)
                    && object.Equals(other.SlaveAddressIn.Value, route.SlaveAddressIn.Value)
                    && object.Equals(other.SlaveAddressOut.Value, route.SlaveAddressOut.Value)))
                {
                    _wasMessageSetted = true;
                    route.IpAddress.SetErrorMessage(string.Empty);
                    route.IsDuplicateError = false;
                    DuplicateRoutes.Remove(route);
                }
            }
        }

        private void CheckCollectionForDuplicates(object sender)
        {
            if (Routes != null)
            {
                // This is true during a removal, because DeleteRoute lowers _routesCount only
                // after Remove, so removals are skipped here.
                if (_routesCount > Routes.Count)
                {
                    return;
                }
                // Only the last route is checked, and only for a flag it already carries; that
                // route then gets the conflict message and joins DuplicateRoutes. In
                // SelectRoutingRecords, _lastAddedPosition is the last index at this point, so
                // both refer to the same route.
                if (Routes.Last().IsDuplicateError)
                {
                    _wasMessageSetted = true;
                    Routes[_lastAddedPosition].IpAddress.SetErrorMessage(Resources.UniversalGateway_IpAddressConflict);
                    Routes[_lastAddedPosition].IsDuplicateError = true;
                    DuplicateRoutes.Add(Routes[_lastAddedPosition]);
                    AcceptSettingsButtonIsEnabled = !IsThereAnyError();
                }
            }
        }

        /// <summary>
        /// Определяет, содержит ли проект ошибки
        /// </summary>
        /// <returns></returns>
        private bool IsThereAnyError()
        {
            // Before any routes exist, nothing counts as an error.
            if (Routes == null)
            {
                return false;
            }

            foreach (var item in Routes)
            {
                // A route blocks Apply when it reports its own error or its IP address carries
                // error text, such as the conflict message set by the duplicate check.
                if (item.IsError || item.IpAddress.Error != string.Empty)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
