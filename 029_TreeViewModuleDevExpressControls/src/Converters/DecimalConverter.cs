/*
 * Converter between a typed value wrapper and a decimal editor value. Convert exposes the model
 * value, or null for a null wrapper. ConvertBack wraps the edited number as NumericValue<decimal>.
 */
using System;
using System.Globalization;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;
using Jalmenex.UI.Framework.Converters;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class DecimalConverter: BaseMarkupCoverter<DecimalConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var typableValue = (ITypableValue)value;
            return typableValue?.ModelValue;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Unboxing needs a boxed decimal exactly; a boxed double, text or null fails the
                // cast and yields a zero value instead.
                return new NumericValue<decimal>((decimal)value);
            }
            catch (Exception)
            {
                return new NumericValue<decimal>(0);
            }
        }
    }
}
