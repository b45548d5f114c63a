/*
 * Turns a bound ContentControl into a uniform border Thickness: 1 on all sides when it has
 * content, 0 otherwise; the conversion works one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FenleLix.InfrastructureLayer.Details.Converters
{
    public class ContentControlContentToBorderThickness : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var contentControl = value as ContentControl;
            if (contentControl == null)
            {
                // Null or non-ContentControl values also get no border.
                return new Thickness(0);
            }

            return new Thickness(contentControl.HasContent ? 1 : 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Two-way bindings using this converter throw when writing back.
            throw new NotSupportedException();
        }
    }
}
