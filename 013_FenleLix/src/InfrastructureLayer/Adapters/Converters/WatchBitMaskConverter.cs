using FenleLix.Classes;
using System;
using System.Windows;
using System.Windows.Data;

namespace FenleLix.InfrastructureLayer.Adapters.Converters
{
    /// <summary>
    /// Converter class for <see cref="WatchValueBitMask"/>
    /// Instance of this class placed at Application.Current.Resources section in Wpf application 
    /// with ‘WatchBitMaskConverter’ key 
    /// </summary>
    public class WatchBitMaskConverter : DependencyObject, IValueConverter
    {
        public WatchValueBitMask SourceValue
        {
            get { return (WatchValueBitMask)GetValue(SourceValueProperty); }
            set { SetValue(SourceValueProperty, value); }
        }

        public static DependencyProperty SourceValueProperty =
            DependencyProperty.Register("SourceValue", typeof(WatchValueBitMask), typeof(WatchBitMaskConverter));

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The input must implement IValue; null or any other type throws.
            var watchValue = (WatchCommonAccessLibrary.IValue)value;
            return watchValue.ModelValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is converted to Int64, and the maximum length comes from SourceValue, so
            // SourceValue must be set before ConvertBack runs.
            return new WatchValueBitMask(System.Convert.ToInt64(value), SourceValue.MaxLength);
        }
        #endregion
    }
}
