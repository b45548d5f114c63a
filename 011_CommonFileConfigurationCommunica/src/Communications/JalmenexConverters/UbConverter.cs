/*
 * Converts ulong parameter values to and from unsigned binary integers of DataLength bytes through
 * the library's ConverterU. The format is always binary.
 */
using System;
using System.Runtime.Serialization;
using OwenioNet.DataConverter.Converter;
using OwenioNet.DataConverter.Types;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
    /// <summary>
    /// Преобразователь после интерпретации данных, вычитанных и массива байт, интерпретирует вычитанное значение в ulong
    /// </summary>
    [DataContract]
    public class UbConverter : JalmenexIoConverterWrapper
    {
        public UbConverter(int size)
        {
            JalmenexType = "U";
            DataLength = size;
        }

        /// <summary>
        /// Created lazily because it is not serialized.
        /// </summary>
        private ConverterU _converter;

        public override byte[] Convert(object value)
        {
            if (_converter == null)
            {
                _converter = new ConverterU(DataLength, FormatStorageType.Bin);
            }
            // Value must be a boxed ulong. ToUInt32 throws OverflowException above 4294967295.
            return _converter.Convert(System.Convert.ToUInt32((ulong)value));
        }

        public override object ConvertBack(byte[] bytes, object oldValue)
        {
            if (_converter == null)
            {
                _converter = new ConverterU(DataLength, FormatStorageType.Bin);
            }
            // Widened to ulong so that reads return the type that writes expect.
            return (ulong)_converter.ConvertBack(bytes);
        }
    }
}
