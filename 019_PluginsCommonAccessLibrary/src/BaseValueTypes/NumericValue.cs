using System;

namespace PluginsCommonAccessLibrary.BaseValueTypes
{
    /// <summary>
    /// Числовое значение
    /// </summary>
    public struct NumericValue<T> : ITypableValue,
                                    IComparable 
        where T : struct, IComparable
    {
        #region Public Properties
        /// <summary>
        /// Значение типа <see cref="object"/>
        /// </summary>
        public object ModelValue
        {
            get { return _value; }
        }

        /// <summary>
        /// Значение типа <see cref="object"/>
        /// </summary>
        public T ModelTypeValue
        {
            get { return _value; }
        }

        /// <summary>
        /// Значение "0"
        /// </summary>
        public ITypableValue NullValue
        {
            // default(T) is zero for the built-in numeric types, e.g. 0 for int, 0.0 for double.
            get { return new NumericValue<T>(default(T)); }
        } 
        #endregion

        #region Initializations

        /// <summary>
        /// Конструктор, инициализирующий основные параметры значения
        /// </summary>
        /// <param name="value">Значение типа <see cref="T"/></param>
        public NumericValue(T value)
        {
            _value = value;
        }
        #endregion

        #region Private Fields
        private readonly T _value;
        #endregion

        #region Public Methods

        /// <summary>
        /// Копирование
        /// </summary>
        /// <returns><see cref="object"/></returns>
        public object Clone()
        {
            // The struct copy is already independent. Clone only boxes a new NumericValue<T>
            // holding the same number.
            return new NumericValue<T>(_value);
        }

        /// <summary>
        /// Сравнение типов
        /// </summary>
        /// <param name="value">Значение типа <see cref="ITypableValue"/></param>
        /// <returns><see cref="bool"/></returns>
        public bool CompareType(ITypableValue value)
        {
            // Only the same T matches. NumericValue<int> and NumericValue<long> count as different
            // types.
            return value is NumericValue<T>;
        }

        /// <summary>
        /// Сравнение
        /// </summary>
        /// <param name="obj"><see cref="object"/></param>
        /// <returns><see cref="int"/></returns>
        public int CompareTo(object obj)
        {
            // Another NumericValue<T> is compared by its number; any other argument is handed to
            // T's CompareTo, which for built-in numbers takes a boxed T or null and otherwise
            // throws ArgumentException.
            return _value.CompareTo(obj is NumericValue<T> other ? other._value : obj);
        }

        /// <summary>
        /// Текстовое отображение
        /// </summary>
        /// <returns><see cref="string"/></returns>
        public override string ToString()
        {
            return _value.ToString();
        }

        /// <summary>
        /// Хэш-код
        /// </summary>
        /// <returns><see cref="int"/></returns>
        public override int GetHashCode()
        {
            // Uses the hash of T, so values equal under Equals share a hash.
            return _value.GetHashCode();
        }

        /// <summary>
        /// Сравнение
        /// </summary>
        /// <param name="obj"><see cref="object"/></param>
        /// <returns><see cref="bool"/></returns>
        public override bool Equals(object obj)
        {
            // Requires a boxed NumericValue<T> with the same T. Other types, including plain T,
            // give false.
            if (!(obj is NumericValue<T>))
            {
                return false;
            }
            var data = (NumericValue<T>)obj;
            // ModelValue boxes T, so T.Equals(object) compares the two numbers of one type.
            return _value.Equals(data.ModelValue);
        }
        #endregion
    }
}
