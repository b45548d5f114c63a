/*
 * Configures a DHCP controller that hands addresses to newly connected devices, then finds each
 * acknowledged device and adds it to the host. Choosing a protocol rebuilds the channel list,
 * which selects the first channel, which derives the default IP, mask, router and first DNS and
 * pushes a config to the controller. Editing an address field pushes a fresh config unless a
 * validation error is pending. Controller events update the host's progress ring, error text or
 * search view, and after each acknowledged device the offered IP moves on by one. CancelSearch
 * detaches the handlers and stops the controller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using CommonMxCommunication.ExtensionMethods;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Interfaces;
using DHCPLibrary;
using Jalmenex.Common.Tools.Extensions;
using FenleLix.Localization.Properties;
using Jalmenex.Configuration;
using Jalmenex.UI.Framework.ViewModels;

namespace FenleLix.ViewModels.AddDevicesViewModels
{
    using Brand = FenleLix.Brand.Properties.Resources;

    public class IpDistributionViewModel : ViewModelBase, IDataErrorInfo, ICancellableSearch
    {
        private readonly DhcpController _dhcpController;
        private readonly AddDeviceMainViewModel _host;

        private IDhcpConfigurableCommunication _selectedProtocol;
        private ObservableCollection<CommunicationChannel> _channels;
        private CommunicationChannel _selectedChannel;
        private Visibility _areChannelsVisible;
        private IPAddress _deviceIp;
        private IPAddress _mask;
        private IPAddress _router;
        private IPAddress _dns1;
        /// <summary>
        /// Dns2 to Dns4 start at fixed addresses, while Dns1 comes from the selected protocol in
        /// UpdateConfig.
        /// </summary>
        private IPAddress _dns2 = IPAddress.Parse("77.88.8.8");
        private IPAddress _dns3 = IPAddress.Parse("8.8.4.4");
        private IPAddress _dns4 = IPAddress.Parse("8.8.8.8");
        private string _ipPortString;
        /// <summary>
        /// A single validation message is shared by the DeviceIp and IpPortString setters; while it
        /// is non-empty, the Mask, Router and DNS setters stop pushing configs, and IDataErrorInfo
        /// reports it for every field.
        /// </summary>
        private string _error;

        public IEnumerable<IDhcpConfigurableCommunication> Protocols { get; }

        public static IpDistributionViewModel GetViewModel(AddDeviceMainViewModel host,
            DhcpController dhcpController, IEnumerable<IDhcpConfigurableCommunication> protocols)
        {
            return new IpDistributionViewModel(host, dhcpController, protocols);
        }

        #region Property

        private IpDistributionViewModel(AddDeviceMainViewModel host, DhcpController dhcpController,
            IEnumerable<IDhcpConfigurableCommunication> protocols)
        {
            _host = host;
            // The controller must be stored before SelectedProtocol is set below, because that
            // setter cascades through Channels and SelectedChannel into UpdateConfig, which calls
            // SetConfig on it.
            _dhcpController = dhcpController;

            // The protocols are materialised once so First and Count do not enumerate the source
            // again; an empty sequence makes First throw.
            var protocolsArray = protocols as IDhcpConfigurableCommunication[] ?? protocols.ToArray();
            Protocols = protocolsArray;
            SelectedProtocol = protocolsArray.First();
            IpPort = 502;
            IpPortString = IpPort.ToString();
            // The protocol picker is shown only when more than one protocol exists.
            IsProtocolVisible = Protocols.Count() > 1 ? Visibility.Visible : Visibility.Collapsed;

            // Handlers are attached after the first config has been pushed, and they stay attached
            // until CancelSearch removes them.
            _dhcpController.IpAcknowledged += OnDhcpControllerIpAcknowledged;
            _dhcpController.IpDeclined += OnDhcpControllerIpDeclined;
            _dhcpController.DhcpPacketReceived += OnDhcpControllerDhcpPacketReceived;
            _dhcpController.ConnectionLost += OnDhcpControllerConnectionLost;
            _dhcpController.ServerStoped += OnDhcpControllerServerStoped;
        }
        private void OnDhcpControllerServerStoped(object sender, string s)
        {
            // A stopped server replaces the host's search view with an error view whose message
            // includes the text from the event.
            Dispatcher.Invoke(() => _host.SearchViewModel = new ErrorViewModel(
               string.Format(Resources.DHCPServerConflictTxt, s, Brand.AppTitleMessage)));
        }

        private void OnDhcpControllerConnectionLost(object sender, IPAddress ipAddress)
        {
            // Stops the progress ring and shows a timeout message naming the address that was
            // lost.
            Dispatcher.Invoke(() =>
            {
                _host.IsProgressRingActive = false;
                _host.ErrorText = string.Format(Resources.DhcpTimeoutError, ipAddress);
            });
        }

        private void OnDhcpControllerDhcpPacketReceived(object sender, EventArgs eventArgs)
        {
            _host.IsProgressRingActive = true;
        }

        public IDhcpConfigurableCommunication SelectedProtocol
        {
            get { return _selectedProtocol; }
            set
            {
                _selectedProtocol = value;
                // Replacing the channels selects their first channel, so changing protocol
                // re-derives the defaults and pushes a new config.
                Channels = new ObservableCollection<CommunicationChannel>(_selectedProtocol.DhcpChannels);
                OnPropertyChanged(() => SelectedProtocol);
            }
        }

        public ObservableCollection<CommunicationChannel> Channels
        {
            get { return _channels; }
            private set
            {
                _channels = value;
                OnPropertyChanged(() => Channels);
                // First throws when the protocol has no DHCP channels.
                SelectedChannel = _channels.First();
                AreChannelsVisible = _channels.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public CommunicationChannel SelectedChannel
        {
            get { return _selectedChannel; }
            set
            {
                _selectedChannel = value;
                try
                {
                    // If deriving the defaults fails, a notification is shown and PropertyChanged
                    // is not raised, even though _selectedChannel already holds the new value.
                    UpdateConfig();
                }
                catch (Exception)
                {
                    _host?.NotificationService.CreateCustomNotification(
                        new NotificationViewModel(
                            Resources.IpDistribution_MissingAdapterErrorTitle,
                            Resources.IpDistribution_MissingAdapterError,
                            false)).ShowAsync();
                    return;
                }
                OnPropertyChanged(() => SelectedChannel);
            }
        }

        public Visibility AreChannelsVisible
        {
            get { return _areChannelsVisible; }
            set
            {
                if (value == _areChannelsVisible) return;
                _areChannelsVisible = value;
                OnPropertyChanged(() => AreChannelsVisible);
            }
        }

        private void UpdateConfig()
        {
            // The value passed to ChangeLastOctet is the last byte of the protocol's default IP
            // plus one, so a last byte of 1 gives 2; a last byte of 255 wraps to 0 under the
            // default unchecked context.
            var ip = SelectedProtocol.GetDefaultIp(SelectedChannel);
            var lastByteOfProtocol = ip.GetAddressBytes().Last();
            var byteToIncrement = ++lastByteOfProtocol;
            _deviceIp = ip.ChangeLastOctet(byteToIncrement);
            _mask = SelectedProtocol.GetDefaultMask(SelectedChannel);
            _router = SelectedProtocol.GetDefaultRouter(SelectedChannel);
            _dns1 = SelectedProtocol.GetDefaultDns(SelectedChannel);
            // Backing fields are set directly, which bypasses the validating setters; listeners
            // are notified by hand and one config is pushed at the end.
            OnPropertyChanged(() => DeviceIp);
            OnPropertyChanged(() => Mask);
            OnPropertyChanged(() => Router);
            OnPropertyChanged(() => Dns1);
            _dhcpController.SetConfig(InitConfig());
        }

        public Visibility IsProtocolVisible { get; private set; }

        public IPAddress DeviceIp
        {
            get { return _deviceIp; }
            set
            {
                _deviceIp = value;
                // An address is rejected when a project device already uses it (compared as
                // strings) or when it equals the protocol's default IP, which InitConfig also
                // passes to the controller; the field keeps the rejected value, but no config is
                // pushed and no change is raised.
                if (_host.Project.Devices.Any(dev => dev.DeviceCommunication.Address == value.ToString()) ||
                    Equals(value, SelectedProtocol.GetDefaultIp(SelectedChannel)))
                {
                    _error = Resources.IpAddressInUse;
                    return;
                }
                // A valid address clears any previous error, including one left by the port field.
                _error = string.Empty;
                _dhcpController.SetConfig(InitConfig());
                OnPropertyChanged(() => DeviceIp);
            }
        }

        public IPAddress Mask
        {
            get { return _mask; }
            set
            {
                _mask = value;
                // The value is always stored and announced, but it is sent to the controller only
                // while no error is pending; the router and DNS setters follow the same pattern.
                if (string.IsNullOrWhiteSpace(_error)) 
                    _dhcpController.SetConfig(InitConfig());
                OnPropertyChanged(() => Mask);
            }
        }

        public string RouterToolTip => string.Format(Resources.DhcpSettingsChangeWarningTxt, Brand.AppTitleMessageLowecase);

        public IPAddress Router
        {
            get { return _router; }
            set
            {
                _router = value;
                if (string.IsNullOrWhiteSpace(_error)) 
                    _dhcpController.SetConfig(InitConfig());
                OnPropertyChanged(() => Router);
            }
        }

        /// <summary>
        /// IpPort is not part of the DHCP config; it is only used when searching for the
        /// acknowledged device.
        /// </summary>
        public int IpPort { get; set; }

        public string IpPortString
        {
            get { return _ipPortString; }
            set
            {
                if (value == _ipPortString) return;
                // On a parse failure IpPort keeps its last valid value and only the error is set;
                // there is no range check, so any int is accepted.
                _ipPortString = value.TrimLeadingZero();
                int ipPortString;
                if (int.TryParse(_ipPortString, out ipPortString))
                {
                    _error = string.Empty;
                    IpPort = ipPortString;
                }
                else
                    _error = Resources.IpPortError;
                OnPropertyChanged(() => IpPortString);
            }
        }

        public IPAddress Dns1
        {
            get { return _dns1; }
            set
            {
                _dns1 = value;
                if (string.IsNullOrWhiteSpace(_error)) 
                    _dhcpController.SetConfig(InitConfig());
                OnPropertyChanged(() => Dns1);
            }
        }

        public IPAddress Dns2
        {
            get { return _dns2; }
            set
            {
                _dns2 = value;
                if (string.IsNullOrWhiteSpace(_error)) 
                    _dhcpController.SetConfig(InitConfig());
                OnPropertyChanged(() => Dns2);
            }
        }

        public IPAddress Dns3
        {
            get { return _dns3; }
            set
            {
                _dns3 = value;
                if (string.IsNullOrWhiteSpace(_error)) 
                    _dhcpController.SetConfig(InitConfig());
                OnPropertyChanged(() => Dns3);
            }
        }

        public IPAddress Dns4
        {
            get { return _dns4; }
            set
            {
                _dns4 = value;
                if (string.IsNullOrWhiteSpace(_error)) 
                    _dhcpController.SetConfig(InitConfig());
                OnPropertyChanged(() => Dns4);
            }
        }
        #endregion

        #region Dhcp events handlers

        /// <summary>
        /// Runs after the controller acknowledges an address. The device at that address is looked
        /// up with the selected protocol and IpPort, and Retry.Do is given a one-second interval
        /// and a count of three. A null result and any exception both end in the same
        /// cannot-find-device message.
        /// </summary>
        private async void OnDhcpControllerIpAcknowledged(object sender, IPAddress ipAddress)
        {
            try
            {
                var foundedDevice = await Retry.Do(async () =>
                    await SelectedProtocol.FindDeviceAsync(ipAddress, IpPort, string.Empty, CancellationToken.None), TimeSpan.FromSeconds(1),
                    3);
                if (foundedDevice != null)
                    Dispatcher.Invoke(() =>
                    {
                        _host.AddDevice(foundedDevice);
                    });
                else
                    Dispatcher.Invoke(() => _host.ErrorText = string.Format(Resources.DhcpCantFindDevice, Brand.AppTitleMessage));
            }
            catch (Exception)
            {
                Dispatcher.Invoke(() => _host.ErrorText = string.Format(Resources.DhcpCantFindDevice, Brand.AppTitleMessage));
            }

            _host.IsProgressRingActive = false;

            // Разворачиваем байты
            var endDeviceIp = DeviceIp.ToUint() + 1;
            // Advances the offered address by one for the next device; a sum of zero, possible
            // only when the maximum value wraps, is bumped to one.
            if (endDeviceIp == 0)
                endDeviceIp++;
            // Assigning through the DeviceIp setter runs the in-use check and, if that passes,
            // pushes the new config.
            DeviceIp = new IPAddress(endDeviceIp.ReverseBytesArray());
        }

        private void OnDhcpControllerIpDeclined(object sender, IPAddress ipAddress)
        {
            // A declined address is reported with the address in the message, and the progress
            // ring is stopped.
            Dispatcher.Invoke(() =>
            {
                _host.ErrorText = string.Format(Resources.DhcpDeclineError, ipAddress);
                _host.IsProgressRingActive = false;
            });
        }

        private DhcpConfig InitConfig()
        {
            // Builds the controller config from the current fields, with the four DNS servers in
            // order and the protocol's default IP for the selected channel as the last argument.
            return new DhcpConfig(DeviceIp,
                      Mask,
                      Router,
                      new List<IPAddress>() { Dns1, Dns2, Dns3, Dns4 },
                      SelectedProtocol.GetDefaultIp(SelectedChannel));
        }
        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// Every column gets the same shared message, so one error marks all bound fields.
        /// </summary>
        public string this[string columnName] => _error;
        public string Error => _error;

        #endregion

        public void CancelSearch()
        {
            // Removes the five handlers attached in the constructor before stopping the
            // controller.
            _dhcpController.IpAcknowledged -= OnDhcpControllerIpAcknowledged;
            _dhcpController.IpDeclined -= OnDhcpControllerIpDeclined;
            _dhcpController.DhcpPacketReceived -= OnDhcpControllerDhcpPacketReceived;
            _dhcpController.ConnectionLost -= OnDhcpControllerConnectionLost;
            _dhcpController.ServerStoped -= OnDhcpControllerServerStoped;
            _dhcpController.Stop();
            _host.IsProgressRingActive = false;
        }
    }
}
