/*
 * Binding converter that shows an element only when the bound value is a ContentControl that has
 * content. Null, any other type, or an empty ContentControl all yield Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FenleLix.InfrastructureLayer.Details.Converters
{
    public class ContentControlContentToVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var contentControl = value as ContentControl;
            if (contentControl == null)
            {
                return Visibility.Collapsed;
            }

            return contentControl.HasContent ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a two-way binding would throw here.
            throw new NotSupportedException();
        }
    }
}
