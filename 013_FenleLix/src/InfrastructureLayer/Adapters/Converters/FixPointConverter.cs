using Configurer.CommonObjects.ValueTypes;
using FenleLix.ViewModels.TreeViewModelDataTypes;
using System;
using System.Windows;
using System.Windows.Data;


namespace  FenleLix.InfrastructureLayer.Adapters.Converters
{
    /// <summary>
    /// Сonverter class which does a logic conversion between <see cref="FixPoint"/> and <see cref="string"/> 
    /// bi-directionally.
    /// Instance of this class placed at Application.Current.Resources section in Wpf application 
    /// with ‘FixPointConverter’ key
    /// </summary>
    public class FixPointConverter :  DependencyObject, IValueConverter
    {
        /// <summary>
        /// Исходное значение вещественного числа
        /// </summary>
        public FixPoint SourceValue
        {
            // The point position of SourceValue is applied to every parsed value, so it must be
            // set before ConvertBack runs.
            get { return (FixPoint)GetValue(SourceValueProperty); }
            set { SetValue(SourceValueProperty, value); }
        }

        /// <summary>
        /// Ссылка на <see cref="DependencyProperty"/> <see cref="FixPoint"/>
        /// </summary>

        public static DependencyProperty SourceValueProperty =
            DependencyProperty.Register("SourceValue", typeof(FixPoint), typeof(FixPointConverter));


        #region IValueConverter Members

        /// <summary>
        /// Converts to <see cref="string"/> instance from <see cref="FixPoint"/>. 
        /// </summary> 
        /// <returns><seealso cref="string"/> converted from specified  <see paramref="value"/></returns>
        /// <param name="value"><see cref="FixPointConverter"/> представление значения с фиксированной точкой</param>
        /// <param name="targetType">Параметр игнорируется</param>
        /// <param name="parameter">Параметр игнорируется</param>
        /// <param name="culture">Параметр игнорируется</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any input that is not a FixpointViewModel, including null, is shown as an empty
            // string.
            if (!(value is FixpointViewModel))
                return string.Empty;

            return ((FixpointViewModel)value).ToString();
        }
        /// <summary>
        /// Converts to <see cref="FixPoint"/> instance from <see cref="string"/>. 
        /// </summary> 
        /// <returns><seealso cref="FixPoint"/> converted from specified  <see paramref="value"/></returns>
        /// <param name="value">Строковое отображение значения</param>
        /// <param name="targetType">Параметр игнорируется</param>
        /// <param name="parameter">Параметр игнорируется</param>
        /// <param name="culture">Параметр игнорируется</param>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The input is treated as the raw scaled integer, not as a decimal number. For
            // example, "1234" with point position -2 stores 1234, which means 12.34.
            var string_item = value as string;

            // return source value when input <code>value</code> parameter is not string
            if (string_item == null)
                return new FixpointViewModel(SourceValue);

            // Text that is not a plain long keeps the source value. For example, "12.5" gives back
            // SourceValue.
            long result;
            // return source when converting failed
            if (!long.TryParse(string_item, out result))
                return new FixpointViewModel(SourceValue);

            // Only the raw value comes from the input; the point position always comes from
            // SourceValue.
            return new FixpointViewModel(new FixPoint(result, SourceValue.PointPosition));
        }
        #endregion
    }
}
