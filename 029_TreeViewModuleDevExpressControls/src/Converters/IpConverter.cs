/*
 * Converter between an IP address wrapper and its text form. Convert shows the model value's text,
 * or an empty string for null. ConvertBack parses edited text into a new IpValue and uses
 * IPAddress.None for blank or unparsable input.
 */
using System;
using System.Globalization;
using System.Net;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;
using Jalmenex.UI.Framework.Converters;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class IpConverter : BaseMarkupCoverter<IpConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            var typableValue = (PluginsCommonAccessLibrary.ITypableValue)value;
            return typableValue.ModelValue.ToString();
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrWhiteSpace(value?.ToString()))
            {
                return new IpValue(IPAddress.None);
            }
            try
            {
                return new IpValue(IPAddress.Parse(value.ToString()));
            }
            catch (Exception)
            {
                return new IpValue(IPAddress.None);
            }
        }
    }
}
