/*
 * Wraps a FixPoint as a watch IValue, exposing its point position and the FixPoint itself, and
 * shows it as the string form of the wrapped Value.
 */
using Configurer.CommonObjects.ValueTypes;
using WatchCommonAccessLibrary;

namespace FenleLix.Classes
{
    /// <summary>
    /// Класс-обрка для FixPoint
    /// </summary>
    public class WatchValueFixPoint : IValue
    {
        private FixPoint _modelValue;

        public WatchValueFixPoint(FixPoint fixPoint)
        {
            _modelValue = fixPoint;
        }

        public object ModelValue
        {
            get => _modelValue;
            // Assigning an object of any other type throws InvalidCastException.
            set => _modelValue = (FixPoint)value;
        }

        /// <summary>
        /// Позиция запятой числа
        /// </summary>
        public int PointPosition => _modelValue.PointPosition;

        public FixPoint FixPointValue => _modelValue;

        public override string ToString()
        {
            return _modelValue.Value.ToString();
        }
    }
}
