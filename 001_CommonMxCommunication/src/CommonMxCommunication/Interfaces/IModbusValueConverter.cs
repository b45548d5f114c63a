using CommonMxCommunication.DeviceStructs;

namespace CommonMxCommunication.Interfaces
{
    /// <summary>
    /// Описывает возможные функции конвертера. Все конвертеры должны быть потомками этого класса
    /// </summary>
    public interface IModbusValueConverter
    {
        /// <summary>
        /// Конвертирует значение массива байтов в значение, пригодное для записи в ОЗУ
        /// </summary>
        /// <param name="rawValue">Сырое значение, полученное из памяти устройства</param>
        /// <returns>Установленное значение</returns>
        object Convert(byte[] rawValue);

        /// <summary>
        /// Конвертирует значение из оперативной памяти в сырые байты для записи в устройство
        /// </summary>
        /// <param name="value">Значение для записи</param>
        /// <returns>Итоговые байты для записи</returns>
        byte[] ConvertBack(object value);

        /// <summary>
        /// Обновляет старое значение в памяти основываясь на новом сыром
        /// </summary>
        /// <param name="rawValue">Сырое значение для записи</param>
        /// <param name="oldValue">Старое значение</param>
        /// <returns>Новое значение</returns>
        object Update(byte[] rawValue, object oldValue);

        /// <summary>
        /// Получает описание типа
        /// </summary>
        string ValueType { get; }
    }
}
