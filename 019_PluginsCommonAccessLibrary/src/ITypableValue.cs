using System;

namespace PluginsCommonAccessLibrary
{
    /// <summary>
    /// Интерфейс, описывающий типизированное значение
    /// </summary>
    public interface ITypableValue : ICloneable
    {
        /// <summary>
        /// Значение типа <see cref="Object"/>
        /// </summary>
        object ModelValue { get; }

        /// <summary>
        /// Значение "0"
        /// </summary>
        ITypableValue NullValue { get; }

        /// <summary>
        /// Сравнение типов
        /// </summary>
        /// <param name="value">Значение типа <see cref="ITypableValue"/></param>
        /// <returns><see cref="bool"/></returns>
        bool CompareType(ITypableValue value);
    }
}
