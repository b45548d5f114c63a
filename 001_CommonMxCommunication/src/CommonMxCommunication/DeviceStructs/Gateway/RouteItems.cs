using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Runtime.Serialization;
using Configurer.CommonObjects.GatewayClasses;

namespace CommonMxCommunication.DeviceStructs.Gateway
{
    /// <summary>
    /// Turns a decimal number written as text into its hexadecimal text; other text is kept.
    /// </summary>
    [DataContract]
    public class HexConverter
    {
        public static string ToHexString(string value)
        {
            return ulong.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out var number) ? number.ToString("X") : value;
        }
    }

    /// <summary>
    /// Editable field of a route; Error holds the text of what is wrong with Value, or is empty.
    /// </summary>
    [DataContract]
    public abstract class RouteItem : IRouteItem
    {
        private string _value;
        private string _error;

        protected RouteItem(string value)
        {
            Value = value;
        }

        [DataMember]
        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                _error = Validate(value);
                OnPropertyChanged(nameof(Value));
                OnPropertyChanged(nameof(Error));
            }
        }

        public string Error => _error ?? string.Empty;

        [DataMember]
        public string DataTemplate { get; set; }

        public virtual string ToHexString()
        {
            return Value;
        }

        public void SetErrorMessage(string message)
        {
            _error = message;
            OnPropertyChanged(nameof(Error));
        }

        protected virtual string Validate(string value)
        {
            return null;
        }

        protected static bool TryParseHex(string value, out uint number)
        {
            return uint.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out number);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _error = Validate(_value);
        }

        public override string ToString()
        {
            return Value;
        }
    }

    /// <summary>
    /// Port of an interface, hexadecimal 0..FFFF.
    /// </summary>
    [DataContract]
    public class RoutePort : RouteItem
    {
        public RoutePort(string value) : base(value) { }

        protected override string Validate(string value)
        {
            return TryParseHex(value, out var port) && port <= ushort.MaxValue ? null : "Port 0..FFFF";
        }
    }

    [DataContract]
    public class RouteComment : RouteItem
    {
        public RouteComment(string value) : base(value) { }
    }

    /// <summary>
    /// Interface given by its mask (hexadecimal), as the gateway numbers them.
    /// </summary>
    [DataContract]
    public class RouteMask : RouteItem, IRouteInterface
    {
        public RouteMask(string value) : base(value) { }

        protected override string Validate(string value)
        {
            return TryParseHex(value, out _) ? null : "Mask is hexadecimal";
        }
    }

    /// <summary>
    /// Interface given by an IPv4 address of an Ethernet slave.
    /// </summary>
    [DataContract]
    public class RouteIpAddress : RouteItem, IRouteInterface
    {
        public RouteIpAddress(string value) : base(value) { }

        protected override string Validate(string value)
        {
            return value != null && value.Split('.').Length == 4 && IPAddress.TryParse(value, out _) ? null : "IPv4 address";
        }
    }

    /// <summary>
    /// Slave id 1..247 (hexadecimal text).
    /// </summary>
    [DataContract]
    public class RouteSlaveIdDigitValue : RouteItem
    {
        public RouteSlaveIdDigitValue(string value) : base(value) { }

        protected override string Validate(string value)
        {
            return TryParseHex(value, out var id) && id >= 1 && id <= 247 ? null : "Slave id 1..247";
        }
    }

    /// <summary>
    /// Slave id given by a letter: G keeps the id of the request, S takes the id of the slave.
    /// </summary>
    [DataContract]
    public class RouteSlaveIdLetterValue : RouteItem
    {
        public RouteSlaveIdLetterValue(string value) : base(value) { }

        protected override string Validate(string value)
        {
            return value?.Length == 1 && char.IsLetter(value[0]) ? null : "One letter";
        }
    }

    /// <summary>
    /// Protocol conversion of a route, by the gateway's numbers.
    /// </summary>
    [DataContract]
    public enum RouteProtocolConversion
    {
        [EnumMember] RTU = 0,
        [EnumMember] ASCII = 1,
        [EnumMember] MODBUS_RTU_RTU_TCP = 2
    }

    /// <summary>
    /// Interfaces of the gateway by their masks, as the sniffer reports them.
    /// </summary>
    [DataContract]
    public enum UniversalGatewayInterfaces
    {
        [EnumMember] None = 0,
        [EnumMember] Usb = 1,
        [EnumMember] EthernetMaster = 2,
        [EnumMember] Cloud = 32,
        [EnumMember] Rs485 = 64
    }
}
