/*
 * Shows a NumericValue<ulong> as uppercase hexadecimal text and parses edited hex text back into a
 * new NumericValue<ulong>.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using PluginsCommonAccessLibrary.BaseValueTypes;
using Jalmenex.UI.Framework.Converters;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class HexConverter : BaseMarkupCoverter<HexConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is NumericValue<ulong>)
            {
                // Example: a model value of 255 is shown as "FF".
                return ((NumericValue<ulong>)value).ModelTypeValue.ToString("X");
            }
            // Anything other than a NumericValue<ulong>, null included, is shown as "0".
            return "0";
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(value?.ToString()))
            {
                return new NumericValue<ulong>(0);
            }
            try
            {
                // AllowHexSpecifier reads the text as hex digits without a "0x" prefix, so "FF"
                // gives 255.
                return new NumericValue<ulong>(ulong.Parse(value.ToString(), NumberStyles.AllowHexSpecifier));
            }
            catch (OverflowException)
            {
                // Text with more than 16 significant hex digits overflows a ulong and is stored as
                // 0.
                return new NumericValue<ulong>(0);
            }
        }
    }
}
