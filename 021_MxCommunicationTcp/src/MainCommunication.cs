/*
 * Supplies the TCP transport of the MX protocol as a plugin exported through MEF: it lists local
 * network interfaces as channels, reads device configurations over TCP for single lookups and
 * range scans, and builds offline devices from configuration files on disk. View models for device
 * search, network scan and port entry are created once and shared by the views this class hands
 * out, so user input persists across views. The same view models feed the address and port used by
 * the search, scan and replace operations, and their Error strings gate CanSearchDevice and
 * CanReplaceCommunication. The list of available configurations is filled at construction and
 * rebuilt on RefreshConfigurations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using CommonMxCommunication.Communications;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Factories;
using CommonMxCommunication.Helpers;
using CommonMxCommunication.InfrastructureLayer.Details.Services;
using CommonMxCommunication.Validators;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using MxCommunicationTcp.InfrastructureLayer.Details;
using MxCommunicationTcp.ViewModels;
using MxCommunicationTcp.Views;
using Jalmenex.Common.Tools.Extensions;
using Jalmenex.Common.Tools.Logging;
using System.Security.Cryptography;
using System.IO;
using CommonMxCommunication;
using CommonMxCommunication.Interfaces;
using LocalizationResources = FenleLix.Localization.Properties.Resources;
using BrandResources = FenleLix.Brand.Properties.Resources;

namespace MxCommunicationTcp
{
    /// <summary>
    /// Exported under the ICommunication contract, so a MEF container creates it through the
    /// parameterless constructor; it also implements the DHCP-specific interface with the Tips,
    /// DhcpChannels and GetDefault* members.
    /// </summary>
    [Export(typeof(ICommunication))]
    public class MainCommunication : IDhcpConfigurableCommunication
    {
        public const int TcpTimeout = 150;
        /// <summary>
        /// Milliseconds ScanNetworkAsync waits for each address before it stops scanning; 20000 is
        /// 20 seconds.
        /// </summary>
        private const int AwaitTimeout = 20000;
        private readonly FindDeviceViewModel _findDeviceViewModel;
        private readonly ScanNetworkViewModel _scanNetworkViewModel;
        /// <summary>
        /// Port for device search and network scan; it is checked by CanSearchDevice.
        /// </summary>
        private readonly PortViewModel _portViewModel;
        /// <summary>
        /// A separate PortViewModel instance, so the port entered for replacing a communication
        /// does not overwrite the search port; it is used by UpdateCommunication and
        /// CanReplaceCommunication.
        /// </summary>
        private readonly PortViewModel _portReplaceViewModel;
        private readonly ReplaceCommunicationViewModel _replaceCommunicationViewModel;
        private readonly DiscoverConfigurationsService _discoverConfigurationsService;
        private readonly ReadConfigurationService _readConfigurationService;
        private readonly UpdateAlgorithmParametersService _updateAlgorithmParametersService;

        /// <summary>
        /// Serialization types of this plugin; KnownTypes appends the Modbus connection types to
        /// them on every read.
        /// </summary>
        private readonly List<Type> _knownTypes = new List<Type>
        {
            typeof (MxTcpDeviceCommunication),
            typeof (ParameterCommunication),
            typeof (StringValidator)
        };

        /// <summary>
        /// Backing list for DeviceConfigurations; it is exposed read-only and is rebuilt in place,
        /// so holders of the reference see refreshed contents.
        /// </summary>
        private readonly List<IDeviceConfiguration> _deviceConfigurations = new List<IDeviceConfiguration>();

        /// <summary>
        /// Localized DHCP tooltip lines in display order: title, five body lines, footer; the
        /// resource values are fetched when the instance is created.
        /// </summary>
        private readonly IReadOnlyList<string> _tips = new List<string>
        {
            LocalizationResources.ConfigurationProtocol_DHCPToolTipTitle,
            LocalizationResources.ConfigurationProtocol_DHCPTooltip1,
            LocalizationResources.ConfigurationProtocol_DHCPTooltip2,
            LocalizationResources.ConfigurationProtocol_DHCPTooltip3,
            LocalizationResources.ConfigurationProtocol_DHCPTooltip4,
            LocalizationResources.ConfigurationProtocol_DHCPTooltip5,
            LocalizationResources.ConfigurationProtocol_DHCPToolTipFooter
        };

        /// <summary>
        /// Конструктор
        /// </summary>
        public MainCommunication()
        {
            _discoverConfigurationsService = new DiscoverConfigurationsService();
            _readConfigurationService = new ReadConfigurationService();
            _findDeviceViewModel = new FindDeviceViewModel();
            _scanNetworkViewModel = new ScanNetworkViewModel();
            _portViewModel = new PortViewModel();
            _portReplaceViewModel = new PortViewModel();
            // Must come after the find-device and replace-port view models are assigned, because
            // Create receives those instances and would otherwise get nulls; the replace view
            // therefore edits the same address as the find view.
            _replaceCommunicationViewModel = ReplaceCommunicationViewModel.Create(_findDeviceViewModel, _portReplaceViewModel);
            // Configurations are discovered once here; later calls to RefreshConfigurations clear
            // and repeat this.
            _deviceConfigurations.AddRange(_discoverConfigurationsService.DiscoverConfigurations());
            _updateAlgorithmParametersService = new UpdateAlgorithmParametersService();
        }

        /// <summary>
        /// коммутация_создать_устройство
        /// </summary>
        public Task<Device> ReadConfiguration(IDeviceConfiguration configuration)
        {
            // One status list is passed to every parsing and analysis step below and ends up in
            // the returned Device, so warnings from all stages are reported together.
            var messages = new List<AdditionalStatus>();
            try
            {
                // Bundle is treated as a file path; if it is not a string, file is null,
                // File.ReadAllBytes throws, and the catch below logs and rethrows.
                var file = configuration.Bundle as string;
                var communication = new MxTcpDeviceCommunication("1", "1", "", null);
                byte[] decrypted;
                var mvlBytes = File.ReadAllBytes(file);
                // The raw file bytes go through CryptoHelper.Encrypt with no padding, and its
                // output is what DeviceSerializer parses.
                decrypted = CryptoHelper.Encrypt(mvlBytes, "1234", PaddingMode.None);

                // The serializer turns the byte image into the protocol device tree and adds any
                // problems it meets to messages.
                var deviceSerializer = new DeviceSerializer(decrypted, string.Empty, "4", messages);
                var mxProtocolDevice = deviceSerializer.ReadConfiguration("1234");
                var deviceFunctionServiceAnalyst = AnalystsFactory.GetDeviceFunctionAnalyst("4");
                // The function analyst fills the communication's service set from the parsed
                // device; GetServices below depends on this having run first.
                deviceFunctionServiceAnalyst.ServiceAnalysys(mxProtocolDevice, communication, messages);
                var deviceConfigurationService =  AnalystsFactory.GetTreeOptionAnalist("4");

                // The offline communication wraps the services and images now held by the
                // communication and is titled with this protocol's Title; ConstructDevice builds
                // the device on top of it.
                var deviceOfflineCommunication = new DeviceOfflineCommunication(
                    (IReadOnlyDictionary<string, IDeviceService>)communication.GetServices(),
                    communication.OnlineImage,
                    communication.OfflineImage,
                    Title, "4");

                var deviceConstructor = new DeviceConstructor();
                var device = deviceConstructor.ConstructDevice(mxProtocolDevice, deviceOfflineCommunication, messages);

                // Node options are applied to every node of the flattened protocol tree, including
                // nodes nested at any depth.
                foreach (var node in mxProtocolDevice.AllNodesFlatten)
                {
                    deviceConfigurationService.SetNodeOptions(node, messages);
                }


                // Algorithm parameters held by the communication are updated from the constructed
                // device's parameter list.
                _updateAlgorithmParametersService.Update(communication, device.AllDeviceParameters);
                // The result pairs the constructed parameter catalogue with the TCP communication
                // instead of the offline one. All work above is synchronous, so an already
                // completed task is returned.
                return Task.FromResult(new Device(device.RootParameterCatalogue, communication, configuration.Name, messages));
            }
            catch (Exception e)
            {
                // Failures are logged with the configuration name and then rethrown unchanged, so
                // callers still see the original exception.
                JalmenexLogging.LogErrorException(typeof(MainCommunication), "ReadConfiguration", configuration.Name, e.Message, e);
                throw;
            }
        }

        /// <summary>
        /// Обновить коммуникацию по каналу связи
        /// </summary>
        public IDeviceCommunication UpdateCommunication(IDeviceCommunication communication,
            CommunicationChannel channel, Bitmap onlineImage = null, Bitmap offlineImage = null, string channelName = "")
        {
            // In every supported case the address comes from the find-device view model and the
            // port from the replace-port view model, so the new communication targets what the
            // user entered in the replace view.
            switch (communication)
            {
                case MxDeviceCommunication mxDeviceCommunication:
                    {
                        // When all three algorithm fields are empty, the services are carried over
                        // but the version is reset to empty and no algorithm parameters are
                        // attached; otherwise the version and the three algorithm values are
                        // copied into the new communication.
                        if (string.IsNullOrEmpty(mxDeviceCommunication.AlgorithmName) &&
                            string.IsNullOrEmpty(mxDeviceCommunication.AlgorithmGroup) &&
                            string.IsNullOrEmpty(mxDeviceCommunication.AlgorithmNumber))
                        {
                            var oldMxDeviceCommunication = mxDeviceCommunication;
                            return new MxTcpDeviceCommunication(
                                _findDeviceViewModel.IpAddressString,
                                _portReplaceViewModel.IpPortString,
                                oldMxDeviceCommunication.CommunicationServices,
                                "",
                                null);
                        }
                        return new MxTcpDeviceCommunication(
                            _findDeviceViewModel.IpAddressString,
                            _portReplaceViewModel.IpPortString,
                            mxDeviceCommunication.CommunicationServices,
                            mxDeviceCommunication.Version,
                            new AlgorithmParameters(mxDeviceCommunication.AlgorithmName,
                                mxDeviceCommunication.AlgorithmGroup,
                                mxDeviceCommunication.AlgorithmNumber));

                    }

                // An offline communication contributes its possible services; the version is empty
                // and there are no algorithm parameters, just as in the empty-algorithm branch
                // above.
                case DeviceOfflineCommunication offlineCommunication:
                    {
                        return new MxTcpDeviceCommunication(
                            _findDeviceViewModel.IpAddressString,
                            _portReplaceViewModel.IpPortString,
                            offlineCommunication.PossibleDeviceServices,
                            "",
                            null);
                    }


                // Any other communication type is rejected; the message includes the runtime type
                // name.
                default:
                    throw new ArgumentException(string.Format("Communication type {0} not supported",
                        communication.GetType()));
            }
        }

        /// <summary>
        /// Получить канал связи по коммуникации устройства
        /// </summary>
        public CommunicationChannel GetChannel(IDeviceCommunication communication)
        {
            return null;
        }

        /// <summary>
        /// Получить имя канала связи по коммуникации устройства
        /// </summary>
        public string GetChannelName(IDeviceCommunication communication)
        {
            return null;
        }

        /// <summary>
        /// Обновить доступные конфигурации
        /// </summary>
        public void RefreshConfigurations(IEnumerable<ICommunication> communications)
        {
            // The argument is not used; the list is emptied and refilled from discovery, keeping
            // the same list instance.
            _deviceConfigurations.Clear();
            _deviceConfigurations.AddRange(_discoverConfigurationsService.DiscoverConfigurations());
        }

        /// <summary>
        /// Очистить ресурс после завершения работы
        /// </summary>
        public void CleanUp()
        {
        }

        /// <summary>
        /// Сканирование сети
        /// </summary>
        public async Task<List<Device>> ScanNetworkAsync(CommunicationChannel channel, string password, IProgress<ScanNetworkAsyncProgress> progress,
            CancellationToken cancellationToken)
        {
            var result = new List<Device>();
            // The address range comes from the start and end addresses entered in the scan view;
            // the port comes from the shared search port.
            var ipRange = _scanNetworkViewModel.IpAddressStart.GetIpRange(_scanNetworkViewModel.IpAddressEnd);
            var tcpPort = _portViewModel.IpPort;
            foreach (var ip in ipRange)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return result;
                }
                // Addresses are probed one at a time; the next read starts only after the previous
                // one finishes or times out.
                var readTask = _readConfigurationService.ReadConfigurationAsync(ip, tcpPort,
                    1, password, cancellationToken);
                // The delay also ends when the token is cancelled, so a cancellation during a slow
                // read wakes this wait without the full 20 seconds passing.
                await
                    Task.WhenAny(
                        readTask,
                        Task.Delay(AwaitTimeout, cancellationToken));

                // If the read did not finish within AwaitTimeout, or cancellation ended the wait
                // first, the whole scan stops here and returns the devices found so far; later
                // addresses are not probed.
                if (!readTask.IsCompleted)
                {
                    break;
                }

                // A read that faults only skips this address; a null result is also skipped, and
                // each device found is reported to progress right away.
                try
                {
                    var device = await readTask;
                    if (device != null)
                    {
                        result.Add(device);
                        var scanNetworkAsyncProgress = new ScanNetworkAsyncProgress(device);
                        progress.Report(scanNetworkAsyncProgress);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            return result;
        }

        /// <summary>
        /// поиск_прибора
        /// </summary>
        public async Task<Device> FindDeviceAsync(CommunicationChannel channel, string password, CancellationToken cancellationToken)
        {
            // The channel argument is ignored; the address comes from the find-device view and the
            // port from the search port view.
            return await _readConfigurationService.ReadConfigurationAsync(_findDeviceViewModel.IpAddress, _portViewModel.IpPort, 1, password, cancellationToken);
        }

        /// <summary>
        /// Тексты DHCP
        /// </summary>
        public IReadOnlyList<string> Tips => _tips;

        /// <summary>
        /// поиск содержимого регистров по_ip
        /// </summary>
        public async Task<Device> FindDeviceAsync(IPAddress address, int ipPort, string password, CancellationToken cancellationToken)
        {
            // Same read as the other overload, but with the address and port given by the caller
            // instead of taken from the view models.
            return await _readConfigurationService.ReadConfigurationAsync(address, ipPort, 1, password, cancellationToken);
        }

        /// <summary>
        /// получить_ip_по_умолчанию_самоконфигурирование
        /// </summary>
        public IPAddress GetDefaultIp(CommunicationChannel channel)
        {
            // Unlike the other GetDefault* methods, failures are not caught: First throws if no
            // interface has the channel's Id or if that interface has no IPv4 unicast address.
            var unicastAddresses = NetworkInterface.GetAllNetworkInterfaces()
                .First(inter => Equals(inter.Id, channel.Id))
                .GetIPProperties().UnicastAddresses
                .Where(ua => ua.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToArray();
            if (unicastAddresses.Any(e => !(e.Address.MapToIPv4().GetAddressBytes()[0] == 169 && e.Address.MapToIPv4().GetAddressBytes()[1] == 254)))
            {
                return unicastAddresses.First(e => !(e.Address.MapToIPv4().GetAddressBytes()[0] == 169 && e.Address.MapToIPv4().GetAddressBytes()[1] == 254)).Address.MapToIPv4();
            }
            else
            {
                return unicastAddresses.First().Address.MapToIPv4();
            }
        }

        /// <summary>
        /// получить_маршрут_по_умолчанию_самоконфигурирование
        /// </summary>
        public IPAddress GetDefaultRouter(CommunicationChannel channel)
        {
            try
            {
                // Returns the first IPv4 gateway of the channel's interface.
                return NetworkInterface.GetAllNetworkInterfaces()
                    .First(inter => Equals(inter.Id, channel.Id))
                    .GetIPProperties().GatewayAddresses
                    .First(ua => ua.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    .Address.MapToIPv4();
            }
            catch (Exception)
            {
                return IPAddress.None;
            }
        }

        /// <summary>
        /// получить_маску_по_умолчанию_самоконфигурирование
        /// </summary>
        public IPAddress GetDefaultMask(CommunicationChannel channel)
        {
            try
            {
                // Returns the mask of the interface's first IPv4 unicast address, which need not
                // be the address chosen by GetDefaultIp.
                return NetworkInterface.GetAllNetworkInterfaces()
                    .First(inter => Equals(inter.Id, channel.Id))
                    .GetIPProperties().UnicastAddresses
                    .First(ua => ua.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).IPv4Mask.MapToIPv4();
            }
            catch (Exception)
            {
                // Without a matching interface or IPv4 address, a /24 mask is assumed.
                return IPAddress.Parse("255.255.255.0");
            }
        }

        /// <summary>
        /// получить_предпочтительный_dns_по_умолчанию_самоконфигурирование
        /// </summary>
        public IPAddress GetDefaultDns(CommunicationChannel channel)
        {
            try
            {
                // Returns the first IPv4 DNS server of the channel's interface.
                return NetworkInterface.GetAllNetworkInterfaces()
                    .First(inter => Equals(inter.Id, channel.Id))
                    .GetIPProperties().DnsAddresses
                    .First(dns => dns.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).MapToIPv4();
            }
            catch (Exception)
            {
                // Any failure, such as no IPv4 DNS server, gives IPAddress.None.
                return IPAddress.None;
            }
        }

        /// <summary>
        /// Флаг видимости позиции в списке поддерживаемых протоколов
        /// </summary>
        public bool Visible => true;

        /// <summary>
        /// Заголовок поддерживаемого протокола в меню выбора соединений
        /// </summary>
        public string Title => BrandResources.MxProtocolName;

        /// <summary>
        /// Ссылка на content control для работы со сканированием сети
        /// </summary>
        public ContentControl ScanContentControl => new ScanNetworkView() { DataContext = _scanNetworkViewModel };

        /// <summary>
        /// Ссылка на content control для работы с пользовательским интерфейсом поиска сетевого устройства
        /// </summary>
        public ContentControl FindDeviceContentControl => new FindDeviceView() { DataContext = _findDeviceViewModel };

        /// <summary>
        /// Ссылка на content control для работы со свойствами коммуникации протокола
        /// </summary>
        public ContentControl CommonProtocolView => null;

        /// <summary>
        /// Ссылка на content control для работы с портом
        /// </summary>
        public ContentControl PortContentControl => new IpPortView() { DataContext = _portViewModel };
        /// <summary>
        /// вид_заменить_коммуникацию
        /// </summary>
        public ContentControl ReplaceCommunicationView => new ReplaceCommunicationView { DataContext = _replaceCommunicationViewModel };

        /// <summary>
        /// Имя поддерживаемого протокола
        /// </summary>
        public string ProtocolName => FenleLix.Localization.Properties.Resources.MxProtocol;

        /// <summary>
        /// Флаг доступности функции сканирования
        /// </summary>
        public bool IsNetworkScanAvailable => true;

        /// <summary>
        /// Флаг доступности функции поиска устройства
        /// </summary>
        public bool IsNetworkFindAvailable => true;

        /// <summary>
        /// Список типов для сериализации
        /// </summary>
        public List<Type> KnownTypes
        {
            get
            {
                // A new list is built on each read, so changing the result does not affect
                // _knownTypes.
                return _knownTypes.Concat(DeviceModbusConnection.KnownTypes).ToList();
            }
        }

        /// <summary>
        /// Можно ли искать устройство при заданных параметрах связи
        /// </summary>
        public bool CanSearchDevice
        {
            get
            {
                // Searching is allowed only when the find, scan and search port view models all
                // report no validation error; null, empty and whitespace-only Error strings all
                // count as no error.
                return
                    (string.IsNullOrWhiteSpace(_findDeviceViewModel.Error)
                     && string.IsNullOrWhiteSpace(_scanNetworkViewModel.Error)
                     && (string.IsNullOrWhiteSpace(_portViewModel.Error)));
            }
        }

        /// <summary>
        /// можно_ли_заменить_коммуникацию
        /// </summary>
        public bool CanReplaceCommunication
        {
            get
            {
                // Uses the same rule as CanSearchDevice, but checks the replace port instead of
                // the search port.
                return (string.IsNullOrWhiteSpace(_findDeviceViewModel.Error)
                && string.IsNullOrWhiteSpace(_scanNetworkViewModel.Error)
                && (string.IsNullOrWhiteSpace(_portReplaceViewModel.Error)));
            }
        }

        /// <summary>
        /// Список возможных конфигураций
        /// </summary>
        public IReadOnlyList<IDeviceConfiguration> DeviceConfigurations => _deviceConfigurations;

        /// <summary>
        /// Список доступных каналов для связи
        /// </summary>
        public IEnumerable<CommunicationChannel> Channels
        {
            get
            {
                var channels = new List<CommunicationChannel>();
                // Interfaces are offered whatever their operational status; DhcpChannels adds the
                // Up check.
                foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Only wired Ethernet and Wi-Fi interfaces become channels; loopback, tunnel
                    // and other types are skipped.
                    if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                        networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                    {
                        // The label is the interface type, with the DNS suffix in parentheses when
                        // present, for example "Ethernet (lan)"; otherwise it is "Ethernet" alone.
                        // The interface Id is stored with it and is what the GetDefault* methods
                        // match on.
                        var dnsSuffix = networkInterface.GetIPProperties().DnsSuffix;
                        channels.Add(new CommunicationChannel(
                            !string.IsNullOrEmpty(dnsSuffix)
                                ? string.Format("{0} ({1})", networkInterface.NetworkInterfaceType,
                                    networkInterface.GetIPProperties().DnsSuffix)
                                : networkInterface.NetworkInterfaceType.ToString(), networkInterface.Id));
                    }
                }

                // Distinct relies on CommunicationChannel's own equality, so duplicate removal
                // depends on how that type compares.
                return channels.Distinct();
            }
        }

        /// <summary>
        /// Список доступных каналов для связи (с dhcp)
        /// </summary>
        public IEnumerable<CommunicationChannel> DhcpChannels
        {
            get
            {
                var channels = new List<CommunicationChannel>();
                foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Same filter as Channels, but only interfaces whose operational status is Up
                    // are kept.
                    if ((networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                         networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) &&
                        networkInterface.OperationalStatus == OperationalStatus.Up)
                    {
                        var dnsSuffix = networkInterface.GetIPProperties().DnsSuffix;
                        channels.Add(new CommunicationChannel(
                            !string.IsNullOrEmpty(dnsSuffix)
                                ? string.Format("{0} ({1})", networkInterface.NetworkInterfaceType,
                                    networkInterface.GetIPProperties().DnsSuffix)
                                : networkInterface.NetworkInterfaceType.ToString(), networkInterface.Id));
                    }
                }

                // Unlike Channels, no Distinct is applied here.
                return channels;
            }
        }
    }
}
