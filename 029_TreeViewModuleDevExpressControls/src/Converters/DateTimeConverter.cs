/*
 * Converter between a typed value wrapper and the DateTime that an editor binds to. Convert
 * exposes the wrapper's model value, or null for a null input. ConvertBack wraps the edited
 * DateTime in a new NumericValue<DateTime>.
 */
using System;
using System.Globalization;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;
using Jalmenex.UI.Framework.Converters;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class DateTimeConverter : BaseMarkupCoverter<DateTimeConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var typableValue = (ITypableValue)value;
            return typableValue?.ModelValue;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-DateTime value makes this cast throw.
            return new NumericValue<DateTime>((DateTime)value);
        }
    }
}
