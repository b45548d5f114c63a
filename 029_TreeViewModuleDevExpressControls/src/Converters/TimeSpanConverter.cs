/*
 * Shows a NumericValue<TimeSpan> through the ToConfigString extension and parses edited
 * "hours:minutes:seconds" text back into a new NumericValue<TimeSpan>. Blank or malformed text
 * gives a zero duration.
 */
using System;
using System.Globalization;
using PluginsCommonAccessLibrary.BaseValueTypes;
using TreeViewModule.DevExpressControls.ExtensionMethods;
using Jalmenex.UI.Framework.Converters;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class TimeSpanConverter : BaseMarkupCoverter<TimeSpanConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is NumericValue<TimeSpan>))
            {
                // Any other input, null included, shows nothing.
                return null;
            }

            return ((TimeSpan)((NumericValue<TimeSpan>)value).ModelValue).ToConfigString();
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = value as string;

            if (string.IsNullOrWhiteSpace(stringValue))
            {
                return new NumericValue<TimeSpan>(new TimeSpan());
            }
            // Example: "01:30:05" splits into 1, 30 and 5, giving one hour, thirty minutes and
            // five seconds.
            var splitted = stringValue.Split(':');
            
            try
            {
                // Text with fewer than three parts or non-numeric parts throws, and the catch
                // below turns that into a zero duration; parts after the third are ignored.
                var hours = Int32.Parse(splitted[0]);
                var minutes = Int32.Parse(splitted[1]);
                var seconds = Int32.Parse(splitted[2]);
                var timeSpan = new TimeSpan(hours, minutes, seconds);
                return new NumericValue<TimeSpan>(timeSpan);
            }
            catch (Exception)
            {
                return new NumericValue<TimeSpan>(new TimeSpan());                
            }
        }
    }
}
