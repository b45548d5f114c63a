/*
 * Converter between a string wrapper and text. Convert shows the model value, or an empty string
 * for null, and ConvertBack wraps the edited text in a new StringValue.
 */
using System;
using System.Globalization;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;
using Jalmenex.UI.Framework.Converters;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class StringConverter : BaseMarkupCoverter<StringConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            var typableValue = (PluginsCommonAccessLibrary.ITypableValue)value;
            return typableValue.ModelValue;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast to string is a direct cast, so non-string input throws here; null passes
            // through as a null string.
            return new StringValue((string)value);
        }
    }
}
