/*
 * Turns a bound value into display text by stripping trailing decimal separator characters of the
 * binding culture from its string form.
 */
using Jalmenex.UI.Framework.Converters;
using System;
using System.Globalization;

namespace FenleLix.InfrastructureLayer.Adapters.Converters
{
    /// <summary>
    /// Convert to string that displays fix point value
    /// </summary>
    public class FixPointDisplayFloatConverter : BaseMarkupCoverter<FixPointDisplayFloatConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // TrimEnd removes a whole run of separator characters, so "12." gives "12", and a null
            // value yields "0".
            return (value?.ToString().TrimEnd(culture.NumberFormat.NumberDecimalSeparator.ToCharArray())) ?? "0";
        }
    }
}
