using System.Runtime.Serialization;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
    /// <summary>
    /// Класс содержит информацию, которая характеризует преобразователь данных из массива байт в объект значения параметра на строне клиента, и в обратном направлении.
    /// </summary>
    [DataContract]
    public abstract class JalmenexIoConverterWrapper : IJalmenexValueConverter
    {
        /// <summary>
        /// Тип на стороне МК
        /// </summary>
        [DataMember]
        public string JalmenexType { get; protected set;}

        /// <summary>
        /// Количество байт вычитанных при интерпретации
        /// </summary>
        [DataMember]
        public int DataLength { get; protected set;}

        /// <summary>
        /// Преобразовать объект в массив байт для записи в МВА
        /// </summary>
        /// <param name="value">Параметр содержит объект, значение конфигурируемого параметра клиентской стороны</param>
        public abstract byte[] Convert(object value);
        
        /// <summary>
        /// Преобразовать байты из массива в объект значения параметра
        /// </summary>
        /// <param name="bytes"> Массив байтов вычитанных из МВА</param>
        /// <param name="oldValue">Параметр содержит объект, значение конфигурируемого параметра клиентской стороны</param>
        public abstract object ConvertBack(byte[] bytes,object oldValue);
    }
}
