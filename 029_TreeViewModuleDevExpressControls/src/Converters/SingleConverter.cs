/*
 * Converter between a typed value wrapper and a float editor value. Convert shows the text "NaN"
 * for a NaN model value; any other model value passes through unchanged. ConvertBack wraps the
 * edited number as NumericValue<float>, falling back to zero.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using PluginsCommonAccessLibrary.BaseValueTypes;
using Jalmenex.UI.Framework.Converters;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class SingleConverter : BaseMarkupCoverter<SingleConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var typableValue = (PluginsCommonAccessLibrary.ITypableValue)value;
            if (typableValue == null)
            {
                // A null wrapper leaves the target unchanged.
                return Binding.DoNothing;
            }
            try
            {
                // Unboxing works only for a boxed float; any other model type throws here and is
                // returned as is by the catch.
                if (float.IsNaN((float)typableValue?.ModelValue))
                {
                    return "NaN";
                }
            }
            catch (Exception)
            {
                return typableValue?.ModelValue;
            }

            return typableValue?.ModelValue;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A boxed double or decimal, text or null fails this unboxing and yields a zero
                // value.
                return new NumericValue<float>((float)value);
            }
            catch (Exception)
            {
                return new NumericValue<float>(0);
            }
        }
    }
}
