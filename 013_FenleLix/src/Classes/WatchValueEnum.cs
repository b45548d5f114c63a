/*
 * Wraps an EnumValue as a watch IValue, exposing its possible values and its selected value, both
 * read and written through the wrapped object.
 */
using Configurer.CommonObjects.ValueTypes;
using System.Collections.Generic;
using WatchCommonAccessLibrary;

namespace FenleLix.Classes
{
    /// <summary>
    /// Класс-обрка для ValueEnum
    /// </summary>
    public class WatchValueEnum : IValue
    {
        private EnumValue _modelValue;

        public WatchValueEnum(EnumValue enumValue)
        {
            _modelValue = enumValue;
        }

        public WatchValueEnum(WatchValueEnum enumValue, Enum selectedValue)
        {
            _modelValue = (EnumValue)enumValue.ModelValue;
            // SelectedValue is set on the EnumValue taken from the other wrapper's ModelValue; no
            // new EnumValue is constructed here.
            _modelValue.SelectedValue = selectedValue;
        }

        /// <summary>
        /// Значение перечисления
        /// </summary>
        public object ModelValue
        {
            get => _modelValue;
            // The setter casts, so assigning an object of any other type throws
            // InvalidCastException.
            set => _modelValue = (EnumValue)value;
        }

        /// <summary>
        /// Возможные значения перечисления
        /// </summary>
        public IReadOnlyList<Enum> ElementPossibleValues => _modelValue.ElementPossibleValues;

        /// <summary>
        /// Выбранное значение перечисления
        /// </summary>
        public Enum SelectedValue
        {
            get => _modelValue.SelectedValue;
            set => _modelValue.SelectedValue = value;
        }
    }
}
