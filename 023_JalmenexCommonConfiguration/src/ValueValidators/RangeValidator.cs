/*
 * A validator that stores a Min and a Max of a value type. ConfigurationSchema.GetValidators fills
 * them with each type's full range.
 */
namespace Jalmenex.CommonConfiguration.ValueValidators
{
    using System;
    using Extensions;
    using System.Xml.Serialization;

    [Serializable]
    public class RangeValidator<T> : ValueValidator where T : struct
    {
        [XmlAttribute] public override string Name { get; set; } = "RangeValidator";

        [LocalizedDisplayName("MinValue")]
        public T Min { get; set; }

        [LocalizedDisplayName("MaxValue")]
        public T Max { get; set; }

        public RangeValidator(T min, T max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor. Min and Max stay default(T) until
        /// they are set.
        /// </summary>
        public RangeValidator()
        {
        }

        /// <summary>
        /// Because T is a struct, the copy's bounds are independent values.
        /// </summary>
        public override ValueValidator Copy()
        {
            return new RangeValidator<T>(Min, Max);
        }

        public override string ToString()
        {
            return Properties.Resources.RangeValidator;
        }
    }
}
