namespace PluginsCommonAccessLibrary.BaseValueTypes
{
    /// <summary>
    /// Строковое значение
    /// </summary>
    public class StringValue : ITypableValue
    {
        #region Public Properties
        /// <summary>
        /// Значение типа <see cref="Object"/>
        /// </summary>
        public object ModelValue
        {
            get { return _value; }
        }

        /// <summary>
        /// Текстовое значение
        /// </summary>
        public ITypableValue NullValue
        {
            // Empty text, not null, serves as the null value, so StringValue(null) is not equal to
            // it.
            get { return new StringValue(string.Empty); }
        } 
        #endregion

        #region Initializations

        /// <summary>
        /// Конструктор, инициализирующий основные параметры текстового значения
        /// </summary>
        /// <param name="value">Значение типа <see cref="Object"/></param>
        public StringValue(string value)
        {
            _value = value;
        }
        #endregion

        #region Private Fields
        private readonly string _value;
        #endregion

        #region Public Methods

        /// <summary>
        /// Копирование
        /// </summary>
        /// <returns><see cref="object"/></returns>
        public object Clone()
        {
            // Strings are immutable, so sharing the same reference is enough for an independent
            // copy.
            return new StringValue(_value);
        }

        /// <summary>
        /// Сравнение типов
        /// </summary>
        /// <param name="value">Значение типа <see cref="ITypableValue"/></param>
        /// <returns><see cref="bool"/></returns>
        public bool CompareType(ITypableValue value)
        {
            // Only the runtime class is checked, so any two text values count as the same type.
            return value is StringValue;
        }

        /// <summary>
        /// Сравнение
        /// </summary>
        /// <param name="obj"><see cref="object"/></param>
        /// <returns><see cref="bool"/></returns>
        public override bool Equals(object obj)
        {
            if (!(obj is StringValue))
            {
                return false;
            }
            var data = (StringValue) obj;
            // Static Equals on the stored strings: null equals null, otherwise an ordinal,
            // case-sensitive string comparison.
            return Equals(ModelValue, data.ModelValue);
        }

        /// <summary>
        /// Хэш-код
        /// </summary>
        /// <returns><see cref="int"/></returns>
        public override int GetHashCode()
        {
            // Null text hashes to 0, so two null values share a hash as Equals requires.
            return _value == null ? 0 : _value.GetHashCode();
        }
        #endregion
    }
}
