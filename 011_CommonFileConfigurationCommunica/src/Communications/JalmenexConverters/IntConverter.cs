/*
 * Converts long parameter values to and from signed binary integers of DataLength bytes through
 * the library's ConverterI. The format is always binary, never BCD.
 */
using System.Runtime.Serialization;
using OwenioNet.DataConverter.Converter;
using OwenioNet.DataConverter.Types;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
    /// <summary>
    /// Преобразователь после интерпретации данных, вычитанных и массива байт, интерпретирует вычитанное значение в long
    /// </summary>
    [DataContract]
    public class IntConverter : JalmenexIoConverterWrapper
    {
        public IntConverter(int size)
        {
            JalmenexType = "I";
            DataLength = size;
        }

        /// <summary>
        /// Created lazily because it is not serialized.
        /// </summary>
        private ConverterI _converter;

        public override byte[] Convert(object value)
        {
            if (_converter == null)
            {
                _converter = new ConverterI(DataLength, FormatStorageType.Bin);
            }

            // Value must be a boxed long. ToInt32 throws OverflowException outside the int range,
            // e.g. for 3000000000.
            return _converter.Convert(System.Convert.ToInt32((long)value));
        }

        public override object ConvertBack(byte[] bytes, object oldValue)
        {
            if (_converter == null)
            {
                _converter = new ConverterI(DataLength, FormatStorageType.Bin);
            }

            // Widened to long so that reads return the same type that writes expect.
            return (long)_converter.ConvertBack(bytes);
        }
    }
}
