using FenleLix.Localization.Properties;
using Jalmenex.UI.Framework.ViewModels;
using System.ComponentModel;

namespace MxCommunicationTcp.ViewModels
{
    /// <summary>
    /// TCP port of the device, edited as text and checked through IDataErrorInfo. It starts at the
    /// Modbus TCP port.
    /// </summary>
    public class PortViewModel : ViewModelBase, IDataErrorInfo
    {
        public const int DefaultPort = 502;
        string _ipPortString;
        string _error;

        public PortViewModel()
        {
            IpPort = DefaultPort;
            _ipPortString = DefaultPort.ToString();
        }

        public int IpPort { get; private set; }

        public string IpPortString
        {
            get { return _ipPortString; }
            set
            {
                if (value == _ipPortString)
                    return;
                _ipPortString = value;
                // An invalid entry keeps the last valid IpPort.
                if (int.TryParse(value, out var port) && port >= 1 && port <= 65535)
                {
                    _error = string.Empty;
                    IpPort = port;
                }
                else
                {
                    _error = Resources.IpPortError;
                }

                OnPropertyChanged(() => IpPortString);
            }
        }

        public string this[string columnName] => _error;

        public string Error => _error;
    }
}
