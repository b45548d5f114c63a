/*
 * Formats a value's text with parentheses and dashes for display, and strips those characters
 * again when edited text is written back as a StringValue. Non-wrapper input shows an empty
 * string.
 */
using System;
using System.Globalization;
using System.Text;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;
using Jalmenex.UI.Framework.Converters;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class PhoneStringConverter : BaseMarkupCoverter<PhoneStringConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var typableValue = value as ITypableValue;
            
            if (typableValue == null)
            {
                return string.Empty;
            }
            var customString = typableValue.ModelValue.ToString();
            var lenght = customString.Length;
            // Text shorter than 12 characters is shown unformatted.
            if (lenght < 12)
            {
                return customString;
            }
            
            var builder = new StringBuilder(customString);
            // Inserting from the right end first keeps the smaller positions valid: "123456789012"
            // becomes "1234567890-12", then "12345678-90-12", "12345)678-90-12" and finally
            // "12(345)678-90-12".
            builder.Insert(lenght - 2, '-');
            builder.Insert(lenght - 4, '-');
            builder.Insert(lenght - 7, ')');
            builder.Insert(lenght - 10, '(');

            return builder.ToString();
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var itemToShow = value as string;

            if (itemToShow != null)
            {
                var builder = new StringBuilder(itemToShow);
                // Only parentheses and dashes are removed; spaces or other characters stay in the
                // stored text.
                builder.Replace("(","").Replace(")", "").Replace("-", "");
                return new StringValue(builder.ToString());
            }

            return new StringValue(String.Empty);
        }
    }
}
