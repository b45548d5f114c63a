using System;
using System.Runtime.Serialization;
using OwenioNet.DataConverter.Converter;
using OwenioNet.DataConverter.Types;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
    /// <summary>
    /// Преобразователь после интерпретации данных, вычитанных и массива байт, интерпретирует вычитанное значение в Dst
    /// </summary>
    [DataContract]
    public class DSTConverter : JalmenexIoConverterWrapper
    {
        /// <summary>
        /// JalmenexType is never set here, so it stays null.
        /// </summary>
        public DSTConverter(int size)
        {
            DataLength = size;
        }

        private ConverterDst _converter;

        public override byte[] Convert(object value)
        {
            if (_converter == null)
            {
                // Built lazily because deserialization skips the constructor.
                _converter = new ConverterDst(DataLength);
            }

            // value must be a boxed Dst.
            return _converter.Convert((Dst)value);
        }

        public override object ConvertBack(byte[] bytes, object oldValue)
        {
            if (_converter == null)
            {
                _converter = new ConverterDst(DataLength);
            }
            return _converter.ConvertBack(bytes);
        }
    }
}
