using System;
using System.Windows;
using System.Windows.Data;
using FenleLix.ViewModels.TreeViewModelDataTypes;

namespace FenleLix.InfrastructureLayer.Adapters.Converters
{
    /// <summary>
    ///  Реализация конвертера битовой маски
    /// </summary>
    public class BitMaskConverter : DependencyObject, IValueConverter
    {
        /// <summary>
        /// Битовая маска конвертера
        /// </summary>
        public BitMaskViewModel SourceValue
        {
            // SourceValue is a dependency property so it can be bound in XAML. It supplies the
            // template used when the edited value is converted back.
            get { return (BitMaskViewModel)GetValue(SourceValueProperty); }
            set { SetValue(SourceValueProperty, value); }
        }

        /// <summary>
        /// <see cref="DependencyProperty"/> на <see cref="SourceValue"/>
        /// </summary>
        public static DependencyProperty SourceValueProperty =
            DependencyProperty.Register("SourceValue", typeof(BitMaskViewModel), typeof(BitMaskConverter));

        #region IValueConverter Members

        /// <summary>
        /// Конвертация из <see cref="BitMaskViewModel"/> в int32
        /// </summary>
        /// <param name="value">Значения конвертируемого битового флага.</param>
        /// <returns><see cref="int"/> значение поля</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var bitMaskViewModel = value as BitMaskViewModel;

            // Any input that is not a BitMaskViewModel, including null, gives null to the target.
            if (bitMaskViewModel == null) return null;

            return bitMaskViewModel.Value;
        }
        /// <summary>
        /// Конвертация из int32 в <see cref="BitMaskViewModel"/>
        /// </summary>
        /// <param name="value">Значения конвертируемого битового флага.</param>
        /// <returns><see cref="BitMaskViewModel"/>Экземпляр котнейнерной зависимосьтти</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An int builds a new mask from SourceValue, so the bit layout stays the same and only
            // the value changes.
            if (value is int)
                return new BitMaskViewModel((int)value, SourceValue);

            // For any other input a copy of SourceValue is returned. This keeps the bound source
            // from sharing the converter's instance.
            return SourceValue.Clone();
        }

        #endregion
    }
}
