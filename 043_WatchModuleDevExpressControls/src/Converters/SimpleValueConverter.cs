using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using WatchCommonAccessLibrary;

namespace WatchModule.DevExpressControls.Converters
{
    /// <summary>
    /// Shows a plain watched value as text and turns edited text back into a value of the type
    /// the watched value holds (SourceValue); text that type cannot take leaves the value as it was.
    /// A Freezable, so that in a template's resources it binds to the cell's data context.
    /// </summary>
    public class SimpleValueConverter : Freezable, IValueConverter
    {
        public static readonly DependencyProperty SourceValueProperty =
            DependencyProperty.Register("SourceValue", typeof(IValue), typeof(SimpleValueConverter));

        public IValue SourceValue
        {
            get => (IValue)GetValue(SourceValueProperty);
            set => SetValue(SourceValueProperty, value);
        }

        protected override Freezable CreateInstanceCore() => new SimpleValueConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as IValue)?.ModelValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = SourceValue?.ModelValue?.GetType();
            if (type == null || value == null)
            {
                return new SimpleValue(value);
            }
            try
            {
                return new SimpleValue(System.Convert.ChangeType(value, type, culture));
            }
            catch (Exception)
            {
                return Binding.DoNothing;
            }
        }
    }
}
