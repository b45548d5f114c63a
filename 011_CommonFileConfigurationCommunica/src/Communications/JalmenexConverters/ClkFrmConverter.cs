using System;
using System.Runtime.Serialization;
using OwenioNet.DataConverter.Converter;
using OwenioNet.DataConverter.Types;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
    /// <summary>
    /// Преобразователь после интерпретации данных, вычитанных и массива байт, интерпретирует вычитанное значение в DateTime
    /// </summary>
    [DataContract]
    public class ClkFrmConverter : JalmenexIoConverterWrapper
    {
        /// <summary>
        /// These three fields are all that gets serialized; the converter built from them is
        /// recreated lazily after loading.
        /// </summary>
        [DataMember]
        private FormatStorageType _format;
        [DataMember]
        private byte _clockTemplate;
        [DataMember]
        private Boolean _isHumanReadableDate;

        /// <summary>
        /// Формат часов
        /// </summary>
        public FormatStorageType Format => _format;
        /// <summary>
        /// Шаблон часов
        /// </summary>
        public byte ClockTemplate => _clockTemplate;
        /// <summary>
        /// Формат хранения времени. В типе uint_32 модуля МВ110 предусмотрен перевод часов на 1 час 1 раз в год.
        /// Данный параметр позволяет выбирать формат хранения временной метки с момента перевода часов.
        /// true - дата хранится в 32 бит соответственно или до или после перехода на летнее/зимнее время;
        /// false - дата хранится в 32 бит целиком. Переход на летнее/зимнее время осуществляется автоматически.
        /// </summary>
        public Boolean IsHumanReadableDate => _isHumanReadableDate;

        public ClkFrmConverter(int size, bool isBcd, byte clockTemplate, bool isHumanReadableDate)
        {
            // isBcd chooses BCD storage, otherwise plain binary.
            _format = isBcd ? FormatStorageType.Bcd : FormatStorageType.Bin;
            _clockTemplate = clockTemplate;
            _isHumanReadableDate = isHumanReadableDate;

            JalmenexType = "CLK_frm_DateTime";
            DataLength = size;
        }

        private ConverterClkFrmDateTime _converter;

        public override byte[] Convert(object value)
        {
            if (_converter == null)
            {
                // Created on first use because deserialization does not run the constructor and
                // leaves this field null.
                _converter = new ConverterClkFrmDateTime(DataLength, _clockTemplate, _format, _isHumanReadableDate);
            }
            // value must be a boxed DateTime.
            return _converter.Convert((DateTime)value);
        }

        public override object ConvertBack(byte[] bytes, object oldValue)
        {
            if (_converter == null)
            {
                _converter = new ConverterClkFrmDateTime(DataLength, _clockTemplate, _format, _isHumanReadableDate);
            }

            return _converter.ConvertBack(bytes);
        }
    }
}
