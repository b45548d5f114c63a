/*
 * Holds the start and end of an IPv4 scan range, edited as text and checked as the user types. The
 * constructor restores the last saved range from application settings, or else proposes .1 to .254
 * of the machine's own IPv4 subnet. Each string setter trims leading zeros and parses the text. A
 * valid value is stored both as an IPAddress and in settings, and the setter sets one shared error
 * message that IDataErrorInfo reports for every property. When the range becomes valid, each
 * setter also notifies the other field's property, so a bound view reads that field's error again.
 */
using Jalmenex.Common.Tools.Extensions;
using FenleLix.Localization.Properties;
using Jalmenex.UI.Framework.ViewModels;
using System.ComponentModel;
using System.Net;

namespace MxCommunicationTcp.ViewModels
{
    public class ScanNetworkViewModel : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Set while the matching text does not parse, and a setter only notifies the other field
        /// when that field's flag is clear.
        /// </summary>
        bool _ipAddressStartValueError;
        string _ipAddressStartString;
        bool _ipAddressEndValueError;
        string _ipAddressEndString;
        /// <summary>
        /// One message is shared by both fields, so whichever setter ran last decides what both
        /// fields show.
        /// </summary>
        string _error;

        public ScanNetworkViewModel()
        {
            // Both addresses start as IPAddress.None, so Compare always has values to work with
            // before any valid text is entered.
            IpAddressEnd = IPAddress.None;
            IpAddressStart = IPAddress.None;
            
            // If either saved value fails to parse, both are ignored and the range is derived from
            // the host address instead.
            if (IPAddress.TryParse(CommonMxCommunication.ExtensionMethods.IpAddressExtension.TrimLeadingZero(Properties.Settings.Default.ScanStartIp), out var ip1) 
                && IPAddress.TryParse(Properties.Settings.Default.ScanFinishIp, out var ip2))
            {
                // These lines set the backing fields directly, bypassing the setters, so the
                // restored values are not saved again and raise no notification.
                _ipAddressStartString = ip1.ToString();
                IpAddressStart = ip1;
                _ipAddressEndString = ip2.ToString();
                IpAddressEnd = ip2;
                return;
            }

            IPHostEntry Host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in Host.AddressList)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    var systemIp = Jalmenex.Common.Tools.Extensions.IpHelper.ChangeLastOctet(ip, 1);
                    IpAddressStartString = systemIp.ToString();

                    var systemIp2 = Jalmenex.Common.Tools.Extensions.IpHelper.ChangeLastOctet(ip, 254);
                    IpAddressEndString = systemIp2.ToString();
                }               
            }
        }

        public string IpAddressStartString
        {
            get { return _ipAddressStartString; }
            set
            {
                if (value == _ipAddressStartString)
                    return;
                _ipAddressStartString = CommonMxCommunication.ExtensionMethods.IpAddressExtension.TrimLeadingZero(value);
                // A valid start is saved even when it lies above the end, so an inverted range is
                // still persisted while the error is shown.
                if (IPAddress.TryParse(_ipAddressStartString, out var ip))
                {
                    _error = string.Empty;
                    _ipAddressStartValueError = false;
                    IpAddressStart = ip;
                    Properties.Settings.Default.ScanStartIp = _ipAddressStartString;
                    Properties.Settings.Default.Save();
                    // Compare returns 1 only when start is strictly greater, so equal bounds, a
                    // range of one address, are accepted.
                    if (Jalmenex.Common.Tools.Extensions.IpHelper.Compare(IpAddressStart, IpAddressEnd) == 1)
                    {
                        _error = Resources.IpStartBigger;
                    }
                    else if (!_ipAddressEndValueError)
                    {
                        OnPropertyChanged(() => IpAddressEndString);
                    }
                }
                else
                {
                    // After a parse failure, IpAddressStart keeps its last valid value and the
                    // settings are left unchanged.
                    _error = Resources.IpValueError;
                    _ipAddressStartValueError = true;
                }

                // Notification comes last, so the view reads the text and the error that were
                // already updated above.
                OnPropertyChanged(() => IpAddressStartString);
            }
        }

        public string IpAddressEndString
        {
            get { return _ipAddressEndString; }
            set
            {
                if (value == _ipAddressEndString)
                    return;
                _ipAddressEndString = CommonMxCommunication.ExtensionMethods.IpAddressExtension.TrimLeadingZero(value);
                if (IPAddress.TryParse(_ipAddressEndString, out var ip))
                {
                    _error = string.Empty;
                    IpAddressEnd = ip;
                    _ipAddressEndValueError = false;
                    Properties.Settings.Default.ScanFinishIp = _ipAddressEndString;
                    Properties.Settings.Default.Save();
                    // This is the same ordering check as in the start setter, but it reports the
                    // end-side message.
                    if (Jalmenex.Common.Tools.Extensions.IpHelper.Compare(IpAddressStart, IpAddressEnd) == 1)
                    {
                        _error = Resources.IpEndSmaller;
                    }
                    else if (!_ipAddressStartValueError)
                    {
                        OnPropertyChanged(() => IpAddressStartString);
                    }
                }
                else
                {
                    _error = Resources.IpValueError;
                    _ipAddressEndValueError = true;
                }

                OnPropertyChanged(() => IpAddressEndString);
            }
        }

        public IPAddress IpAddressStart { get; private set; }

        public IPAddress IpAddressEnd { get; private set;}

        /// <summary>
        /// Every column gets the same message, so both bound fields show the error together.
        /// </summary>
        public string this[string columnName] => _error;

        public string Error => _error;
    }
}
