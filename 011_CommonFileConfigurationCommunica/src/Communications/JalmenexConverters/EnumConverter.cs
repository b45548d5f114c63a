/*
 * Maps an EnumValue to and from raw device bytes without a library converter. Writing takes the
 * numeric value of the selected item. Reading decodes a number and looks up the matching item
 * among the possible values carried by the old EnumValue. Device bytes are ordered
 * most-significant first in both directions.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using CommonFileConfigurationCommunication.Properties;
using Configurer.CommonObjects.ValueTypes;
using OwenioNet.DataConverter.Converter;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
    /// <summary>
    /// Преобразователь после интерпретации данных, вычитанных и массива байт, интерпретирует вычитанное значение в EnumValue
    /// </summary>
    [DataContract]
    public class EnumConverter : JalmenexIoConverterWrapper
    {
        public EnumConverter(int size)
        {
            JalmenexType = "Enum";
            DataLength = size;
        }

        public override byte[] Convert(object value)
        {
            var valueToConvert = ((EnumValue)value).SelectedValue.Value;
            // On a little-endian host GetBytes gives the low byte first. Take keeps the DataLength
            // low-order bytes and Reverse puts the high byte first, e.g. 0x0102 with DataLength 2
            // becomes {0x01, 0x02}.
            return BitConverter.GetBytes(valueToConvert).Take(DataLength).Reverse().ToArray();
        }

        public override object ConvertBack(byte[] bytes, object oldValue)
        {
            try
            {
                var oldEnumValue = (EnumValue)oldValue;
                // Reversing turns the high-first device bytes into low-first order for
                // ConvertLittleEndian, so {0x01, 0x02} reads as 258. ToInt32 throws
                // OverflowException above int.MaxValue.
                var val = System.Convert.ToInt32(ConvertLittleEndian(bytes.AsEnumerable().Reverse().ToArray()));

                // First throws when no possible value matches the decoded number.
                var newEnumValue =
                    oldEnumValue.ElementPossibleValues.First(en => en.Value == val);

                return new EnumValue(oldEnumValue.ElementPossibleValues, newEnumValue, 0);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as ArgumentException with the original exception as
                // inner exception, e.g. a wrong oldValue type, an overflow or no match.
                throw new ArgumentException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Byte i is shifted left by 8*i, so the first byte is least significant. An empty array
        /// gives 0.
        /// </summary>
        private ulong ConvertLittleEndian(byte[] array)
        {
            int pos = 0;
            ulong result = 0;
            foreach (byte by in array)
            {
                result |= ((ulong)by) << pos;
                pos += 8;
            }
            return result;
        }
    }
}
