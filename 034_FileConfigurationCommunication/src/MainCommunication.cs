using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm.POCO;
using FileConfigurationCommunication.ApplicationLayer.Services;
using FileConfigurationCommunication.InfrastructureLayer.Repositories;
using FileConfigurationCommunication.InfrastructureLayer.Services;
using FileConfigurationCommunication.InfrastructureLayer.ViewModels;
using FileConfigurationCommunication.InfrastructureLayer.Views;
using Jalmenex.CommonConfiguration;
using System.ComponentModel.Composition;
using CommonFileConfigurationCommunication;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Communications.Timeouts;
using CommonFileConfigurationCommunication.Factories;
using CommonFileConfigurationCommunication.Services;
using CommonFileConfigurationCommunication.ViewModels;
using CommonFileConfigurationCommunication.Views;
using CommunicationsUiControls.ViewModels;
using FindViewModel = CommonFileConfigurationCommunication.ViewModels.FindViewModel;
using Adjustment.CommonCommunication.Communications;
using Adjustment.ModbusConfigurations.Communications;
using Adjustment.ModbusConfigurations.Converters;
using Jalmenex.Common.Tools.Logging;
using System.IO.Ports;

namespace FileConfigurationCommunication
{
    /// <summary>
    /// ICommunication реализация конфигурации параметров по протоколу RS-485 
    /// </summary>
    [Export(typeof(ICommunication))]
    public class MainCommunication : ICommunication
    {
        /// <summary>
        /// Сервис поиска доступных конфигураций
        /// </summary>
        private readonly DiscoverConfigurationsService _discoverConfigurationsService;

        /// <summary>
        /// Модель представления общих настроек связи
        /// </summary>
        private readonly CommonProtocolViewModel _commonViewModel;

        /// <summary>
        /// Модель представления сканирования сети
        /// </summary>
        private readonly ScanNetworkViewModel _scanNetworkViewModel;

        /// <summary>
        /// Модель представления поиска устройств
        /// </summary>
        private readonly FindViewModel _findViewModel;

        /// <summary>
        /// Сервис отображения спика доступных конфигураций
        /// </summary>
        private readonly DisplayDeviceConfigurationsService _displayDeviceConfigurationsService;

        /// <summary>
        /// Сервис поиска устройств в ручном режиме
        /// </summary>
        private readonly ManualSearchDeviceService _manualSearchDeviceService;

        /// <summary>
        /// Сервис поиска устройств в авторежиме
        /// </summary>
        private readonly AutoSearchDeviceService _autoSearchDeviceService;

        /// <summary>
        /// Дополнительные типы, требуемые для корректной сериализации
        /// </summary>
        private readonly List<Type> _knownTypes = new List<Type>()
        {
            typeof(ModbusCoilsCommunication), 
            typeof(ModbusDiscreteInputsCommunication),
            typeof(ModbusHoldingRegistryCommunication),
            typeof(ModbusInputRegistersCommunication),
            typeof(ModbusParameterCommunication),

            typeof(BaseSimpleTypeConverter),
            typeof(DateConveter),
            typeof(DateTimeConveter),
            typeof(EnumConverter),
            typeof(FixPointConverter),
            typeof(FloatModbusConveter),
            typeof(IpAddressConverter),
            typeof(SignedModbusConverter),
            typeof(StreamConveter),
            typeof(StringConverter),
            typeof(TimeConverter),
            typeof(TimeZoneConverter),
            typeof(UnsignedModbusConverter)
        };

        /// <summary>
        /// Конструктор
        /// </summary>
        public MainCommunication()
        {
            // Built with ViewModelSource so the DevExpress POCO proxy supplies change notification
            // for bindings.
            _commonViewModel = ViewModelSource.Create(() => new CommonProtocolViewModel(false));
            // The same arguments are passed to the scan view model, so both views start with the
            // same settings.
            _findViewModel = ViewModelSource.Create(() => new FindViewModel(8, true));
            _scanNetworkViewModel = ViewModelSource.Create(() => new ScanNetworkViewModel(this, 8, true));
            _discoverConfigurationsService = new DiscoverConfigurationsService();

            // One loader and one constructor instance are shared by the manual, auto and
            // version-discovery services, so all of them see the same loaded configurations.
            var loadDeviceConfigurationService = new LoadDeviceConfigurationServiceProxy(
                                                    new LoadDeviceConfigurationService(),
                                                    new DeviceConfigurationRepository());

            _displayDeviceConfigurationsService 
                = new DisplayDeviceConfigurationsService();

            var constructServie = new ConstructDeviceService();
            var readDeviceService = new ReadDeviceService();
            // This discovery service is passed to both search services, so manual and auto search
            // resolve device versions in the same way.
            var discoverValidD = new DiscoverValidVersionDeviceService(_commonViewModel, loadDeviceConfigurationService, constructServie);

            _manualSearchDeviceService = new ManualSearchDeviceService(_commonViewModel, loadDeviceConfigurationService, constructServie, readDeviceService, discoverValidD);
            _autoSearchDeviceService = new AutoSearchDeviceService(_commonViewModel, new AutoDiscoverDeviceService(_commonViewModel, loadDeviceConfigurationService), readDeviceService, discoverValidD);

            // The configuration list has to be filled before DeviceConfigurations is projected
            // from it below; otherwise the exported list would be empty.
            FindDevices(_commonViewModel.DeviceConfigs);

            DeviceConfigurations = _commonViewModel.DeviceConfigs
                                                   .Select(config => config.Configuration)
                                                   .ToList();

            // Both controls are created once here and kept, unlike the find and scan views, which
            // are rebuilt on every property read.
            CommonProtocolView = new CommonProtocolControl() { DataContext = _commonViewModel };
            ReplaceCommunicationView = new ReplaceView() { DataContext = this };
            // The scan range starts at the view model's limits; callers can overwrite AddressStart
            // and AddressEnd before scanning.
            AddressStart = _scanNetworkViewModel.MinAddress;
            AddressEnd = _scanNetworkViewModel.MaxAddress;
        }

        /// <summary>
        /// Сканировать сеть асинхронно
        /// </summary>
        /// <param name="channel">Коммутационный канал, по которому происходит поиск</param>
        /// <param name="password">Пароль доступа к устройству</param>
        /// <param name="progress">Сервис обратного вызова для обновления прогресса поиска</param>
        /// <returns>Список найденных устройств</returns>
        public async Task<List<Device>> ScanNetworkAsync(CommunicationChannel channel, string password,
                                                         IProgress<ScanNetworkAsyncProgress> progress,
                                                          CancellationToken cancellationToken)
        {
            // Only responding addresses are collected, so an empty list means nothing answered in
            // the range.
            var devices = new List<Device>();
            var deviceAddress = AddressStart;

            // Both ends of the range are included; for example, 1..3 probes addresses 1, 2 and 3.
            // If AddressStart is greater than AddressEnd, nothing is probed. The password and
            // cancellation token are not checked between addresses here, and any cancellation is
            // left to the search services.
            while (deviceAddress <= AddressEnd)
            {
                // The mode is read again for each address, so a change made during a scan takes
                // effect from the next address.
                var d = CommonViewModel.IsManualSetMode ?
                        await _manualSearchDeviceService.FindDeviceAsync(channel, deviceAddress.ToString(),
                                                                         cancellationToken)
                      : await _autoSearchDeviceService.FindDeviceAsync(channel, deviceAddress.ToString(),
                                                                       cancellationToken);

                if (d != null)
                {
                    devices.Add(d);
                    var e = new ScanNetworkAsyncProgress(d);
                    // Progress is reported once per found device, not once per probed address, so
                    // it cannot serve as a percentage.
                    progress.Report(e);
                }
                deviceAddress++;
            }

            return devices;
        }

        /// <summary>
        /// Найти устройство асинхронно
        /// </summary>
        /// <param name="channel">Коммутационный канал, по которому происходит поиск</param>
        /// <param name="password">Пароль доступа к устройству</param>
        /// <returns>Найденное устройство</returns>
        public async Task<Device> FindDeviceAsync(CommunicationChannel channel, string password, 
                                                  CancellationToken cancellationToken)
        {
            // Searches at the single address typed in the find view, not at the scan range.
            return CommonViewModel.IsManualSetMode 
                        ? await _manualSearchDeviceService.FindDeviceAsync(channel, _findViewModel.DeviceAddress, cancellationToken)
                        : await _autoSearchDeviceService.FindDeviceAsync(channel, _findViewModel.DeviceAddress, cancellationToken);
        }

        /// <summary>
        /// Прочитать конфигурацию из устройства
        /// </summary>
        /// <param name="configuration">Файл конфигурации</param>
        /// <returns>Созданное устройство</returns>
        public async Task<Device> ReadConfiguration(IDeviceConfiguration configuration)
        {
            // Only file-based configurations can be read, because the device definition is loaded
            // from FilePath.
            var fileConfig = configuration as FileDeviceConfiguration;

            if (fileConfig == null)
            {
                throw new ArgumentException(string.Format("{0} != {1}", configuration.GetType(), typeof(FileDeviceConfiguration)));
            }

            DeviceConfiguration deviceConfig;

            try
            {
                // The file is parsed on a thread-pool thread to keep the UI responsive.
                deviceConfig = await Task.Run(() => ConfigurationReader.ReadConfiguration(fileConfig.FilePath));
            }
            catch (Exception e)
            {
                // The error is logged and then rethrown, so the caller still receives the original
                // exception.
                JalmenexLogging.LogErrorException(typeof(MainCommunication), nameof(ReadConfiguration), _commonViewModel?.SelectedConfigurationToAdd?.Name, e.Message, e, "");
                throw;
            }
         
            // The protocol Title and the configuration's category are attached to the created
            // device.
            var device = DeviceFactory.CreateDevice(deviceConfig, Title, configuration.Category);

            return device;
        }

        /// <summary>
        /// Обновить коммутацию и параметры устройства
        /// </summary>
        /// <param name="communication">Коммутация</param>
        /// <param name="channel">Коммутационный канал, по которому происходит обновление</param>
        /// <param name="onlineImage">Иконка, отображаемая, когда девайс находится онлайн</param>
        /// <param name="offlineImage">Иконка, отображаемая, когда девайс находится оффлайн</param>
        /// <returns>Обновлённая коммутация</returns>
        public IDeviceCommunication UpdateCommunication(IDeviceCommunication communication,
                                                        CommunicationChannel channel,
                                                        System.Drawing.Bitmap onlineImage = null,
                                                        System.Drawing.Bitmap offlineImage = null, string channelName = "")
        {
            // Settings come from the current UI state: the address from the find view and the line
            // parameters from the common view. The casts assume each selector has a value and that
            // the channel is a SerialPortChannel; otherwise they throw.
            var settings = new SerialPortDeviceCommunicationSettings(
                                            _findViewModel.DeviceAddress,
                                            (int)_commonViewModel.SpeedSettings.SelectedValue.Value,
                                            (Parity)_commonViewModel.ParitySettings.SelectedValue.Value,
                                            (int)_commonViewModel.DataBitsSettings.SelectedValue.Value,
                                            (StopBits)_commonViewModel.StopBitSettings.SelectedValue.Value,
                                            ((SerialPortChannel)channel).PortName);
            
            var offlineCommunication = communication as DeviceOfflineCommunication;

            if (offlineCommunication != null)
            {
                // Each loader of an offline device is given the new settings before the online
                // communication is built, so later reads use the new port parameters.
                foreach (var s in offlineCommunication.PossibleDeviceServices.Values.OfType<ICommunicationRequiredService>())
                {
                    {
                        s.Loader.CommunicationSettings = settings;
                    }
                }

                // A Jalmenex or HART device gets the communication of its own protocol, as a search
                // builds it.
                var ownProtocol = DeviceFactory.CreateCommunication(offlineCommunication, settings);
                if (ownProtocol != null)
                {
                    ownProtocol.OnlineImage = onlineImage;
                    ownProtocol.OfflineImage = offlineImage;
                    return ownProtocol;
                }

                // A Modbus device: the address must parse as a byte, from 0 to 255; anything else
                // makes byte.Parse throw.
                return new DeviceModbusSerialCommunication(byte.Parse(settings.Address), offlineCommunication.Version,
                                                           onlineImage, offlineImage,
                                                           offlineCommunication.AdditionalInfo, settings.BaudRate,
                                                           settings.Parity, settings.DataBits,
                                                           settings.StopBits, settings.SerialPort,
                                                           offlineCommunication.PossibleDeviceServices)
                       {ReadWriteTimeout = new ModbusReadWriteTimeout().Value};
            }

            var oldDeviceCommunication = communication as DeviceModbusSerialCommunication;

            if (oldDeviceCommunication != null)
            {
                // An existing serial communication is copied with only its settings replaced.
                return new DeviceModbusSerialCommunication(oldDeviceCommunication, settings);
            }

            // Any other communication type is rejected, so callers must handle this exception.
            throw new ArgumentException(string.Format("Communication type {0} not supported", communication.GetType()));
        }

        /// <summary>
        /// Получить канал связи устройства, поиск по которому производится
        /// </summary>
        /// <param name="communication">Коммутация устройства</param>
        /// <returns>Последовательный канал или ничего в противном случае</returns>
        public CommunicationChannel GetChannel(IDeviceCommunication communication)
        {
            // The first service that needs a communication link is treated as the source of the
            // port name.
            var service = communication.GetServices().Values.OfType<ICommunicationRequiredService>().FirstOrDefault();

            if (service == null)
            {
                return null;
            }

            // Non-serial settings give an empty port name, which then matches no channel, so the
            // result is null.
            var port = (service.Loader.CommunicationSettings as SerialPortDeviceCommunicationSettings)?.SerialPort ?? string.Empty;

            return Channels.OfType<SerialPortChannel>().FirstOrDefault(c => c.PortName.Equals(port));
        }

        /// <summary>
        /// Получить имя порта устройства
        /// </summary>
        /// <param name="communication">Коммутация устройства</param>
        /// <returns>Имя порта</returns>
        public string GetChannelName(IDeviceCommunication communication)
        {
            var service = communication.GetServices().Values.OfType<ICommunicationRequiredService>().FirstOrDefault();

            if (service == null)
            {
                return string.Empty;
            }

            return (service.Loader.CommunicationSettings as SerialPortDeviceCommunicationSettings)?.SerialPort ?? string.Empty; 
        }

        /// <summary>
        /// Обновить список доступных для добавления конфигураций
        /// </summary>
        public void RefreshConfigurations(IEnumerable<ICommunication> communications)
        {
            // Both lists are cleared before rediscovery so no entries are duplicated.
            _commonViewModel.DeviceConfigs.Clear();
            _commonViewModel.DisplayedDeviceConfigs.Clear();
            FindDevices(_commonViewModel.DeviceConfigs);
            DeviceConfigurations = _commonViewModel.DeviceConfigs
                                                   .Select(config => config.Configuration)
                                                   .ToList();
        }

        /// <summary>
        /// Очистить ресурсы
        /// </summary>
        public void CleanUp()
        {
        }

        /// <summary>
        /// Обнаружить как можно больше устройств, для которых имеется определение
        /// </summary>
        /// <param name="devices">Список найденных устройств</param>
        private void FindDevices(ICollection<DeviceConfigurationViewModel> devices)
        {
            var discoveredDevices = _discoverConfigurationsService.DiscoverConfigurations();

            foreach (var device in discoveredDevices)
            {
                var device1 = device;
                // Each add is sent to the UI dispatcher because the collection may be bound to the
                // view while this method runs on a worker thread. Copying to device1 gives every
                // lambda its own variable.
                Application.Current.Dispatcher.Invoke(() => devices.Add(device1));
            }

            // The displayed list is rebuilt only after every discovered configuration has been
            // added.
            _displayDeviceConfigurationsService.DisplayConfigurations(_commonViewModel);
        }

        /// <summary>
        /// Модель представления для отображения общих настроек протокола
        /// </summary>
        public CommonProtocolViewModel CommonViewModel
        {
            get { return _commonViewModel; }
        }

        /// <summary>
        /// Представление, отображаемое при поиске устройства
        /// </summary>
        public ContentControl FindDeviceContentControl
        {
            // A new view is created on every read, all sharing the same view model.
            get { return new FindView { DataContext = _findViewModel }; }
        }

        /// <summary>
        /// Всегда отображать
        /// </summary>
        public bool Visible
        {
            get { return true; }
        }

        /// <summary>
        /// Возможно ли искать устройства
        /// </summary>
        public bool CanSearchDevice
        {
            get
            {
                // Manual mode also requires a configuration to be chosen, because that mode
                // searches against a specific definition.
                return string.IsNullOrWhiteSpace(_findViewModel.Error) &&
                       string.IsNullOrWhiteSpace(_scanNetworkViewModel.Error) &&
                       (!CommonViewModel.IsManualSetMode || (CommonViewModel.IsManualSetMode &&
                        CommonViewModel.SelectedConfigurationToAdd != null));
            }
        }

        /// <summary>
        /// Конфигурации устройств, доступных для добавления
        /// </summary>
        public IReadOnlyList<IDeviceConfiguration> DeviceConfigurations { get; private set; }

        /// <summary>
        /// Возможно ли заменить коммуникацию устройства
        /// </summary>
        public bool CanReplaceCommunication
        {
            get
            {
                return string.IsNullOrWhiteSpace(_findViewModel.Error);
            }
        }

        /// <summary>
        /// Каналы связи, доступные для этого типа протокола
        /// </summary>
        public IEnumerable<CommunicationChannel> Channels
        {
            get
            {
                // Channels are listed again on every access, so ports connected later appear.
                return SerialPortChannel.GetSerialPortChannels(255);
            }
        }

        /// <summary>
        /// Возвращает название протокола
        /// </summary>
        public string Title
        {
            get
            {
                return FenleLix.Localization.Properties.Resources.FileConfiguration_ProtocolName;
            }
        }

        /// <summary>
        /// Наименование протокола (низкоуровневое)
        /// </summary>
        public string ProtocolName
        {
            get { return FenleLix.Localization.Properties.Resources.FileConfiguration_ProtocolName; }
        }

        /// <summary>
        /// UI для назначения периода опроса
        /// Если null - период опроса скрыт
        /// </summary>
        public ContentControl ScanContentControl
        {
            // A new view is created on every read, all sharing the same scan view model.
            get { return new ScanView() { DataContext = _scanNetworkViewModel }; }
        }

        /// <summary>
        /// Имя порта не используется в данном случае
        /// </summary>
        public ContentControl PortContentControl
        {
            get { return null; }
        }

        /// <summary>
        /// Специфический для данного соединения UI для общих параметров последовательного порта
        /// </summary>
        public ContentControl CommonProtocolView
        {
            get; private set;
        }

        /// <summary>
        /// Вьюмодель поиска
        /// </summary>
        public FindViewModel FindViewModel
        {
            get { return _findViewModel; }
        }

        /// <summary>
        /// Ui для изменения коммутации
        /// </summary>
        public ContentControl ReplaceCommunicationView
        {
            get; private set;
        }

        /// <summary>
        /// Возможна ли поддержка сканирования сети
        /// </summary>
        public bool IsNetworkScanAvailable
        {
            get { return true; }
        }

        /// <summary>
        /// Возможен ли поиск устройств в сети подключенных устройств
        /// </summary>
        public bool IsNetworkFindAvailable
        {
            get { return true; }
        }

        /// <summary>
        /// Начальный адрес для поиска
        /// </summary>
        public int AddressStart { get; set; }

        /// <summary>
        /// Конечный адрес для поиска
        /// </summary>
        public int AddressEnd { get; set; }

        /// <summary>
        /// Дополнительные типы
        /// </summary>
        public List<Type> KnownTypes
        {
            get
            {
                // A new list is built on each call, so callers can change it without affecting
                // this instance. Common types are added first, then the types specific to this
                // protocol.
                var known = new List<Type>();
                known.AddRange(CommonFileKnownTypes.KnownTypes);
                known.AddRange(_knownTypes);

                return known;
            }
        }
    }
}
