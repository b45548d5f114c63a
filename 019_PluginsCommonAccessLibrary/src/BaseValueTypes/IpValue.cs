using System.Net;

namespace PluginsCommonAccessLibrary.BaseValueTypes
{
    /// <summary>
    /// IP-адрес
    /// </summary>
    public class IpValue : ITypableValue
    {
        #region Public Properties
        /// <summary>
        /// Значение типа <see cref="ITypableValue"/>
        /// </summary>
        public object ModelValue
        {
            get { return _value; }
        }

        /// <summary>
        /// Значение "0"
        /// </summary>
        public ITypableValue NullValue
        {
            // Each read builds a new instance around IPAddress.None. The results compare equal
            // through Equals but are never the same object.
            get { return new IpValue(IPAddress.None); }
        } 
        #endregion

        #region Initializations
        /// <summary>
        /// Конструктор, инициализирующий основные параметры IP-значения
        /// </summary>
        /// <param name="value">IP-адрес</param>
        public IpValue(IPAddress value)
        {
            _value = value;
        }

        #endregion

        #region Private Fields
        private readonly IPAddress _value;
        #endregion

        #region Public Methods

        /// <summary>
        /// Копирование
        /// </summary>
        /// <returns><see cref="object"/></returns>
        public object Clone()
        {
            // Rebuilding from the address bytes gives the clone its own IPAddress. It needs a
            // non-null address to read bytes from.
            return new IpValue(new IPAddress(_value.GetAddressBytes()));
        }

        /// <summary>
        /// Сравнение типов
        /// </summary>
        /// <param name="value">Значение типа <see cref="ITypableValue"/></param>
        /// <returns><see cref="bool"/></returns>
        public bool CompareType(ITypableValue value)
        {
            // Only the runtime class is checked, so any two IP values count as the same type.
            return value is IpValue;
        }

        /// <summary>
        /// Сравнение значений
        /// </summary>
        /// <param name="obj"><see cref="object"/></param>
        /// <returns><see cref="bool"/></returns>
        public override bool Equals(object obj)
        {
            if (!(obj is IpValue))
            {
                return false;
            }
            var data = (IpValue) obj;
            // Static object.Equals lets a null address on either side pass, then uses IPAddress
            // equality.
            return Equals(_value, data._value);
        }

        /// <summary>
        /// Хэш-код
        /// </summary>
        /// <returns><see cref="int"/></returns>
        public override int GetHashCode()
        {
            // A null address hashes to 0, in step with Equals treating two null addresses as
            // equal.
            return _value == null ? 0 : _value.GetHashCode();
        }
        #endregion

    }
}
