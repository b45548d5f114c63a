/*
 * Binds a watch enum value to a selector: Convert exposes its selected value, and ConvertBack
 * builds a new watch enum from the SourceValue template and the chosen item.
 */
using FenleLix.Classes;
using System;
using System.Windows;
using System.Windows.Data;

namespace FenleLix.InfrastructureLayer.Adapters.Converters
{
    /// <summary>
    /// Converter class for <see cref="WatchValueEnum"/>
    /// Instance of this class placed at Application.Current.Resources section in Wpf application 
    /// with ‘WatchEnumConverter’ key 
    /// </summary>
    public class WatchEnumConverter : DependencyObject, IValueConverter
    {
        public WatchValueEnum SourceValue
        {
            get { return (WatchValueEnum)GetValue(SourceValueProperty); }
            set { SetValue(SourceValueProperty, value); }
        }

        /// <summary>
        /// Registered as a dependency property so the template value can be set by a binding in
        /// markup before ConvertBack needs it.
        /// </summary>
        public static DependencyProperty SourceValueProperty = DependencyProperty.Register("SourceValue", typeof(WatchValueEnum), typeof(WatchEnumConverter));

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a WatchValueEnum, null included, yields null.
            return (value as WatchValueEnum)?.SelectedValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With no selection, the SourceValue instance itself is returned rather than a new
            // object.
            if (value == null) return SourceValue;

            return new WatchValueEnum(SourceValue, (Configurer.CommonObjects.ValueTypes.Enum)value);
        }
        #endregion
    }
}
