/*
 * Converter between a typed value wrapper and a float editor value. Convert exposes the model
 * value, or null for a null wrapper. ConvertBack wraps the edited number as NumericValue<float>.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;
using Jalmenex.UI.Framework.Converters;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class FloatConverter : BaseMarkupCoverter<FloatConverter>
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
                // Unboxing requires a boxed float exactly; a boxed double or decimal, text or null
                // fails the cast and falls back to a zero value.
                return new NumericValue<float>((float)value);
            }
            catch (Exception)
            {
                return new NumericValue<float>(0);
            }
        }
    }
}
