using Configurer.CommonObjects.ValueTypes;
using FenleLix.ViewModels.TreeViewModelDataTypes;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FenleLix.InfrastructureLayer.Adapters.Converters
{
    /// <summary>
    /// Конвертер <see cref="FenleLix.ViewModels.TreeViewModelDataTypes.FixpointViewModel"/> c плавающей запятой
    /// </summary>
    public class FixPointFloatConverter : DependencyObject, IValueConverter
    {
        /// <summary>
        /// Ссылка на <see cref="DependencyProperty"/> <see cref="SourceValue"/>
        /// </summary>
        public static DependencyProperty SourceValueProperty =
            DependencyProperty.Register("SourceValue", typeof(FixPoint), typeof(FixPointFloatConverter));

        /// <summary>
        /// Исходное значение вещественного числа(не отображается а только для преобразований) 
        /// </summary>
        public FixPoint SourceValue
        {
            // The point position of SourceValue sets the scale for every value parsed back from
            // text.
            get { return (FixPoint)GetValue(SourceValueProperty); }
            set { SetValue(SourceValueProperty, value); }
        }


        /// <summary>
        /// Преобразование из <see cref="FixpointViewModel"/> в плавающую запятую
        /// </summary>
        /// <param name="value">Значение с фиксированной точкой.</param>
        /// <returns>float значение поля</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other input is shown as decimal zero.
            if (!(value is FixpointViewModel))
                return decimal.Zero;

            var fixpointViewModel = (FixpointViewModel)value;
            // Raw value times 10^PointPosition, formatted in the binding culture with
            // -PointPosition decimals (none at zero or positive positions), trailing zeros removed
            // only from decimals. For example, 1200 at -2 gives 12.00, then "12.", and 1234 at
            // -2 gives "12.34".
            var result = (((double)fixpointViewModel.FixPointModel.Value) *
                           Math.Pow(10, fixpointViewModel.FixPointModel.PointPosition)).ToString(string.Format("F{0}", Math.Max(0, -fixpointViewModel.FixPointModel.PointPosition)), culture);
            if (fixpointViewModel.FixPointModel.PointPosition < 0)
                result = result.TrimEnd('0');
            // A separator is appended when the text has none, so whole numbers always end with the
            // separator.
            if (result.IndexOf(culture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal) == -1)
                result += culture.NumberFormat.NumberDecimalSeparator;
            
            return result;
        }
        /// <summary>
        /// Конвертация из плавающей запятой в <see cref="FixpointViewModel"/>
        /// </summary>
        /// <param name="value">Строковое представление числа</param>
        /// <returns><see cref="FixpointViewModel"/>Экземпляр заиисимости</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            /*
         * Examples how it works:
         * 3,               -> 3 * 10^0 = 3    -> 30 * 10^(-1)
         * 2.34             -> 234 * 10^(-2)   
         * 4.5600           -> 45600 * 10^(-4)  -> 4560000 * 10^(-6) 
         */
            try
            {
                // Null input gives zero at the source's point position.
                var viewModel_string_literal = value?.ToString();
                long result;

                if (viewModel_string_literal == null)
                    return new FixpointViewModel(new FixPoint(0, SourceValue.PointPosition));

                // A dot is accepted as the separator whatever the culture is.
                viewModel_string_literal = viewModel_string_literal.Replace(".", culture.NumberFormat.NumberDecimalSeparator);
                var separator_pos = viewModel_string_literal.IndexOf(culture.NumberFormat.NumberDecimalSeparator,StringComparison.Ordinal);

                // empty decimal part
                
                if (separator_pos == viewModel_string_literal.Length - 1)
                    viewModel_string_literal = viewModel_string_literal + "0";

                /* try converting without separator */
                if (separator_pos < 0 && long.TryParse(viewModel_string_literal, out result))
                {
                    return new FixpointViewModel(new FixPoint((long)(result * Math.Pow(10, -SourceValue.PointPosition)), SourceValue.PointPosition));
                }

                var decimal_part_length = viewModel_string_literal.Length - separator_pos - 1;
                long converted_value;
                // A positive result means the input has more decimals than the point position
                // allows. For example, "2.345" at -2 gives 1, and the last digit is dropped.
                var converted_point_pos = SourceValue.PointPosition + decimal_part_length; // for .<>4500<>


                // Extra decimal digits are cut off, not rounded, so "2.345" becomes "2.34" and
                // then 234.
                if (converted_point_pos > 0)
                    viewModel_string_literal = viewModel_string_literal.Substring(0, viewModel_string_literal.Length - converted_point_pos);

                converted_value = long.Parse(viewModel_string_literal.Replace(culture.NumberFormat.NumberDecimalSeparator, string.Empty));

                // A negative result means the input has too few decimals, so the value is padded.
                // For example, "4.5" at -2 gives 45 * 10^1 = 450.
                if (converted_point_pos < 0)
                    converted_value = (long)(converted_value * Math.Pow(10, -converted_point_pos));

                return new FixpointViewModel(new FixPoint(converted_value, SourceValue.PointPosition));
            }
            catch (Exception)
            {
                // Any parse failure or overflow keeps the source value unchanged.
                return new FixpointViewModel(SourceValue);
            }
        }
    }
}
