using Configurer.CommonObjects.ValueTypes;
using FenleLix.Classes;
using Jalmenex.Common.Tools.Logging;
using System;
using System.Windows;
using System.Windows.Data;

namespace FenleLix.InfrastructureLayer.Adapters.Converters
{
    /// <summary>
    /// Converter class which does a logic conversion between <see cref="FixPoint"/> and <see cref="string"/> 
    /// bi-directionally.
    /// Instance of this class placed at Application.Current.Resources section in Wpf application 
    /// with ‘WatchFixPointConverter’ key
    /// </summary>
    public  class WatchFixPointConverter :  DependencyObject, IValueConverter
    {
        /// <summary>
        /// Исходное значение вещественного числа(не отображается а только для преобразований) 
        /// </summary>
        public FixPoint SourceValue
        {
            get { return (FixPoint)GetValue(SourceValueProperty); }
            set { SetValue(SourceValueProperty, value); }
        }

        /// <summary>
        /// Ссылка на <see cref="DependencyProperty"/> <see cref="FixPoint"/>
        /// </summary>
        public static DependencyProperty SourceValueProperty =
            DependencyProperty.Register("SourceValue", typeof(FixPoint), typeof(WatchFixPointConverter));

        #region IValueConverter Members

        /// <summary>
        /// Converts to <see cref="string"/> instance from <see cref="Configurer.CommonObjects.ValueTypes.FixPoint"/>. 
        /// </summary>
        /// <returns><seealso cref="string"/> converted from specified  <see paramref="value"/></returns>
        /// <param name="value"><see cref="WatchFixPointConverter"/> представление значения с фиксированной точкой</param>
        /// <param name="targetType">Параметр игнорируется</param>
        /// <param name="parameter">Параметр игнорируется</param>
        /// <param name="culture">Параметр игнорируется</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null input makes ToString throw. The exception is logged and the value is shown as
            // an empty string.
            try
            {
                return value.ToString();
            }
            catch (Exception exzeroDivTime)
            {
                //все ошибки логируем если случаются
                JalmenexLogging.LogInfoException(typeof(WatchFixPointConverter), "Convert", value?.GetType().ToString(), exzeroDivTime, "");
                return string.Empty;
            }
        }
        /// <summary>
        /// Converts to <see cref="FixPoint"/> instance from <see cref="string"/>. 
        /// </summary> 
        /// <returns><seealso cref="FixPoint"/> converted from specified <see paramref="value"/></returns>
        /// <param name="value">Строковое отображение значения</param> 
        /// <param name="targetType">Параметр игнорируется</param>
        /// <param name="parameter">Параметр игнорируется</param>
        /// <param name="culture">Параметр игнорируется</param>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-string input returns the bare FixPoint source and not a WatchValueFixPoint.
            var string_item = value as string;

            // return source value when input <code>value</code> parameter is not string
            if (string_item == null)
                return SourceValue;
            
            // The text is taken as the raw scaled integer. For example, "1234" with point position
            // -2 means 12.34. Text that does not parse keeps the source value.
            long result;
            // return source when converting failed
            if (!long.TryParse(string_item, out result))
                return new WatchValueFixPoint(SourceValue);

            // Only the raw value comes from the text; the point position always comes from
            // SourceValue.
            return new WatchValueFixPoint(new FixPoint(result, SourceValue.PointPosition));
        }
        #endregion
    }
}
