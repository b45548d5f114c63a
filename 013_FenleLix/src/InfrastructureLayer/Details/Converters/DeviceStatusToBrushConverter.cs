/*
 * Picks a background brush from a device's status list by the most severe level present. Levels
 * are checked in the order Critical, Waring, Reboot, and the first match wins. A null value, or a
 * list with none of these levels, gets a new brush with no colour set.
 */
using Configurer.CommonObjects.DeviceInfoClasses;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace FenleLix.InfrastructureLayer.Details.Converters
{
    public class DeviceStatusToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var statuses = value as IReadOnlyList<AdditionalStatus>;
            if (statuses == null)
            {
                return new SolidColorBrush();
            }

            // Applies to the Critical and Reboot brushes only; the Waring brush stays fully
            // opaque.
            var opacity = 0.9;
            if (statuses.Any(status => status.ErrorLevel == ErrorLevel.Critical))
            {
                return new SolidColorBrush(Colors.DarkGray) {Opacity = opacity};
            }
                
            // Example: a list holding both Waring and Reboot statuses returns this pink brush,
            // because Waring is tested first.
            if (statuses.Any(status => status.ErrorLevel == ErrorLevel.Waring))
            {
                return new SolidColorBrush(Color.FromRgb(236, 182, 182));
            }

            if (statuses.Any(status => status.ErrorLevel == ErrorLevel.Reboot))
            {
                return new SolidColorBrush(Colors.Khaki) {Opacity = opacity};
            }

            return new SolidColorBrush();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
