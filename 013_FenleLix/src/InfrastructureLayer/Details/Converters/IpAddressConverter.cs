using System;
using System.Globalization;
using System.Net;
using System.Windows;
using System.Windows.Data;

namespace FenleLix.InfrastructureLayer.Details.Converters
{
    /// <summary>
    /// Shows an IP address as text and reads it back; text that is no address leaves the value unchanged.
    /// </summary>
    public class IpAddressConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IPAddress address;
            return IPAddress.TryParse(value as string, out address) ? address : DependencyProperty.UnsetValue;
        }
    }
}
