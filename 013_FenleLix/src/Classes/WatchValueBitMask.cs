using Configurer.CommonObjects.ConfigurationClasses;
using System;
using System.Linq;
using WatchCommonAccessLibrary;

namespace FenleLix.Classes
{
    /// <summary>
    /// Класс-обрка для ValueBitMask
    /// </summary>
    public class WatchValueBitMask : IValue
    {
        /// <summary>
        /// Кол-во бит
        /// </summary>
        public int MaxLength { get; }

        /// <summary>
        /// Каждый бит отображается как false/true
        /// </summary>
        public object ModelValue { get; set; }

        /// <summary>
        /// MaxLength is the bit count of the MaxValue attribute. For example, 255 gives floor(7.99
        /// + 1) = 8, and 256 gives 9.
        /// </summary>
        public WatchValueBitMask(Parameter parameter)
        {
            try
            {
                // Parameter.Value must be a boxed ulong. Any other boxed type throws
                // InvalidCastException, which sets both properties to 0.
                ModelValue = (ulong)parameter.Value;
                var maxValueAttribute = parameter.Attributes
                                                    .FirstOrDefault(atr => atr.Name == FenleLix.Localization.Properties.Resources.MaxValue);

                MaxLength = maxValueAttribute?.Value != null ? NumberOfBits(Convert.ToUInt64(maxValueAttribute.Value)) : 0;
            }
            catch (InvalidCastException cast)
            {
                ModelValue = 0UL;
                MaxLength = 0;
            }
        }

        public WatchValueBitMask(long value, int length)
        {
            // A negative value keeps its 32-bit pattern, so -1 is stored as 4294967295.
            ModelValue = value < 0 ? (ulong)(uint)value : (ulong)value;
            MaxLength = length;
        }

        /// <summary>
        /// Вычисляет кол-во бит числа i
        /// </summary>
        private int NumberOfBits(ulong i)
        {
            return (int)Math.Truncate(Math.Log(i, 2) + 1);
        }
    }
}
