/*
 * Converts between a bool parameter value and the device's raw bytes, DataLength bytes long. A
 * BoolValue pair holds the raw words that stand for false and for true. The library ConverterBool
 * is built on first use from the serialized fields.
 */
using System.Runtime.Serialization;
using OwenioNet.DataConverter.Converter;
using OwenioNet.DataConverter.Types;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
    /// <summary>
    /// Преобразователь после интерпретации данных, вычитанных и массива байт, интерпретирует вычитанное значение в Bool
    /// </summary>
    [DataContract]
    public class BoolConverter : JalmenexIoConverterWrapper
    {
        /// <summary>
        /// Serialized so that the raw false/true words survive a save and reload of the
        /// configuration.
        /// </summary>
        [DataMember]
        private BoolValue _boolVals;

        public BoolValue BoolVals => _boolVals;

        public BoolConverter(int size, ushort falseVal, ushort trueVal)
        {
            _boolVals = new BoolValue(falseVal, trueVal);
            JalmenexType = "Bool";
            DataLength = size;
        }

        /// <summary>
        /// Not a data member. After data-contract deserialization, which skips constructors, it is
        /// null, so both methods rebuild it on demand.
        /// </summary>
        private ConverterBool _converter;

        public override byte[] Convert(object value)
        {
            if (_converter == null)
            {
                _converter = new ConverterBool(_boolVals, DataLength);
            }
            // Throws InvalidCastException unless value is a boxed bool.
            return _converter.Convert((bool)value);
        }

        public override object ConvertBack(byte[] bytes, object oldValue)
        {
            if (_converter == null)
            {
                _converter = new ConverterBool(_boolVals, DataLength);
            }

            return _converter.ConvertBack(bytes);
        }
    }
}
