using FenleLix.Localization.Properties;
using Jalmenex.UI.Framework.ViewModels;
using System.ComponentModel;
using System.Net;

namespace MxCommunicationTcp.ViewModels
{
    /// <summary>
    /// Address of the device to find (and of a rebound device), edited as text and checked through
    /// IDataErrorInfo. The last valid address is kept in Settings.FindIp.
    /// </summary>
    public class FindDeviceViewModel : ViewModelBase, IDataErrorInfo
    {
        string _ipAddressString;
        string _error;

        public FindDeviceViewModel()
        {
            IpAddress = IPAddress.None;
            if (IPAddress.TryParse(CommonMxCommunication.ExtensionMethods.IpAddressExtension.TrimLeadingZero(Properties.Settings.Default.FindIp), out var ip))
            {
                _ipAddressString = ip.ToString();
                IpAddress = ip;
                return;
            }

            // Nothing saved yet: the search stays blocked until an address is entered.
            _ipAddressString = string.Empty;
            _error = Resources.IpValueError;
        }

        public string IpAddressString
        {
            get { return _ipAddressString; }
            set
            {
                if (value == _ipAddressString)
                    return;
                _ipAddressString = CommonMxCommunication.ExtensionMethods.IpAddressExtension.TrimLeadingZero(value);
                if (IPAddress.TryParse(_ipAddressString, out var ip))
                {
                    _error = string.Empty;
                    IpAddress = ip;
                    Properties.Settings.Default.FindIp = _ipAddressString;
                    Properties.Settings.Default.Save();
                }
                else
                {
                    _error = Resources.IpValueError;
                }

                OnPropertyChanged(() => IpAddressString);
            }
        }

        public IPAddress IpAddress { get; private set; }

        public string this[string columnName] => _error;

        public string Error => _error;
    }
}
