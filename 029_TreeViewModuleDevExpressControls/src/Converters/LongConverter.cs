/*
 * Shows a value's ToString text and parses edited decimal text into a NumericValue<long>. Empty
 * text gives zero.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using PluginsCommonAccessLibrary.BaseValueTypes;
using Jalmenex.UI.Framework.Converters;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class LongConverter : BaseMarkupCoverter<LongConverter>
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
                return new NumericValue<long>(0);
            }
            try
            {
                // Example: "123" becomes 123; text that is not a number raises a FormatException,
                // which this method does not catch.
                return  new NumericValue<long>(Int64.Parse(value.ToString()));
            }
            catch (OverflowException)
            {
                // On overflow the text itself is kept as a StringValue, so the result type differs
                // from the normal NumericValue<long>.
                return new StringValue(value.ToString());
            }
        }
    }
}
