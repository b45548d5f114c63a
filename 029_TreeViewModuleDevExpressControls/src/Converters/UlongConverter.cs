/*
 * Shows a value's ToString text and parses edited decimal text into a NumericValue<ulong>. Empty
 * text gives zero.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using PluginsCommonAccessLibrary.BaseValueTypes;
using Jalmenex.UI.Framework.Converters;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class UlongConverter : BaseMarkupCoverter<UlongConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            return value.ToString();
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(value?.ToString()))
            {
                return new NumericValue<ulong>(0);
            }
            try
            {
                // Example: "42" becomes 42; non-numeric text raises a FormatException, which this
                // method does not catch.
                return new NumericValue<ulong>(UInt64.Parse(value.ToString()));
            }
            catch (OverflowException)
            {
                // Values above 18446744073709551615 overflow a ulong and are stored as 0.
                return new NumericValue<ulong>(0);
            }
        }
    }
}
