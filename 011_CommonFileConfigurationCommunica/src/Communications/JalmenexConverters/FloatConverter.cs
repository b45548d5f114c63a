/*
 * Converts float parameter values to and from device bytes. A flag fixed at construction chooses
 * between a plain float converter and a timestamped one. Each library converter is created lazily
 * on the first call that needs it, so only the one matching the flag is built.
 */
using System.Runtime.Serialization;
using OwenioNet.DataConverter.Converter;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
    /// <summary>
    /// Преобразователь после интерпретации данных, вычитанных и массива байт, интерпретирует вычитанное значение в float
    /// </summary>
    [DataContract]
    public class FloatConverter : JalmenexIoConverterWrapper
    {
        /// <summary>
        /// Serialized so the chosen branch survives deserialization. It decides the path in both
        /// directions.
        /// </summary>
        [DataMember]
        private bool _hasTimeStamp;

        public bool HasTimeStamp => _hasTimeStamp;

        public FloatConverter(int size, bool timestamp)
        {
            DataLength = size;
            _hasTimeStamp = timestamp;
            JalmenexType = "Float";
        }

        /// <summary>
        /// Neither converter is serialized, so both start null after deserialization.
        /// </summary>
        private ConverterFloatTimestamp _converterFt;
        private ConverterFloat _converterF;

        public override byte[] Convert(object value)
        {
            if (_hasTimeStamp)
            {
                if (_converterFt == null)
                {
                    _converterFt = new ConverterFloatTimestamp(DataLength);
                }

                // Only the float is handed over. The value must be a boxed float or the cast
                // throws.
                return _converterFt.Convert((float)value);
            }

            if (_converterF == null)
            {
                _converterF = new ConverterFloat(DataLength);
            }

            return _converterF.Convert((float)value);
        }

        public override object ConvertBack(byte[] bytes, object oldValue)
        {
            if (_hasTimeStamp)
            {
                if (_converterFt == null)
                {
                    _converterFt = new ConverterFloatTimestamp(DataLength);
                }

                // Only the Value of the timestamped result is returned, cast to float. Any
                // timestamp that was read is not passed on to the caller.
                return (float)_converterFt.ConvertBack(bytes).Value;
            }

            if (_converterF == null)
            {
                _converterF = new ConverterFloat(DataLength);
            }

            // Cast to float so both branches return the same type.
            return (float)_converterF.ConvertBack(bytes);
        }
    }
}
