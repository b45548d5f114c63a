/*
 * Converts TimeSpan values to and from the "CLK_frm_Time" device format through
 * ConverterClkFrmTime. Byte length, BCD-or-binary format and clock template are fixed at
 * construction. The library converter is rebuilt lazily from these after deserialization.
 */
using System;
using System.Runtime.Serialization;
using OwenioNet.DataConverter.Converter;
using OwenioNet.DataConverter.Types;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
    /// <summary>
    /// Преобразователь после интерпретации данных, вычитанных и массива байт, интерпретирует вычитанное значение в TimeSpan
    /// </summary>
    [DataContract]
    public class TimeConverter : JalmenexIoConverterWrapper
    {
        /// <summary>
        /// Serialized together with the clock template because both are needed to rebuild the
        /// converter.
        /// </summary>
        [DataMember]
        private FormatStorageType _format;
        [DataMember]
        private byte _clockTemplate;

        /// <summary>
        /// Формат часов
        /// </summary>
        public FormatStorageType Format => _format;
        /// <summary>
        /// Шаблон часов
        /// </summary>
        public byte ClockTemplate => _clockTemplate;

        public TimeConverter(int size, bool isBcd, byte clockTemplate)
        {
            // isBcd picks FormatStorageType.Bcd, otherwise Bin.
            _format = isBcd ? FormatStorageType.Bcd : FormatStorageType.Bin;
            _clockTemplate = clockTemplate;
            JalmenexType = "CLK_frm_Time";
            DataLength = size;
        }

        /// <summary>
        /// Not serialized, and created on first use.
        /// </summary>
        private ConverterClkFrmTime _converter;

        public override byte[] Convert(object value)
        {
            if (_converter == null)
            {
                _converter = new ConverterClkFrmTime(DataLength, _clockTemplate, _format);
            }
            // Throws InvalidCastException unless value is a TimeSpan.
            return _converter.Convert((TimeSpan)value);
        }

        public override object ConvertBack(byte[] bytes, object oldValue)
        {
            if (_converter == null)
            {
                _converter = new ConverterClkFrmTime(DataLength, _clockTemplate, _format);
            }
            // The library result is returned without further conversion.
            return _converter.ConvertBack(bytes);
        }
    }
}
