/*
 * Strips trailing decimal-separator characters from a value's string form, so "5." becomes "5"
 * with a "." separator. A null value shows as "0".
 */
using System;
using System.Globalization;
using Jalmenex.UI.Framework.Converters;

namespace FenleLix.Converters
{
    public class WatchFixPointDisplayFloatConverter : BaseMarkupCoverter<WatchFixPointDisplayFloatConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = value?.ToString().TrimEnd(culture.NumberFormat.NumberDecimalSeparator.ToCharArray());

            return result ?? "0";
        }
    }
}
