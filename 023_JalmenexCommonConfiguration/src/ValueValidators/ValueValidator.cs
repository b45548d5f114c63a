/*
 * Abstract base of the validators. The XmlInclude list names the concrete closed types
 * XmlSerializer can handle, so a new validator or a new RangeValidator type argument must be added
 * there, or serialization throws.
 */
namespace Jalmenex.CommonConfiguration.ValueValidators
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    [XmlInclude(typeof(StringLengthValidator))]
    [XmlInclude(typeof(RangeValidator<int>))]
    [XmlInclude(typeof(RangeValidator<DataTypes.FixPoint>))]
    [XmlInclude(typeof(RangeValidator<uint>))]
    [XmlInclude(typeof(RangeValidator<decimal>))]
    [XmlInclude(typeof(RangeValidator<DateTime>))]
    [XmlInclude(typeof(RangeValidator<TimeSpan>))]
    [XmlInclude(typeof(RangeValidator<float>))]
    [XmlInclude(typeof(RangeValidator<double>))]
    [XmlInclude(typeof(LinkedValueValidator<DataTypes.EnumValue>))]
    public abstract class ValueValidator
    {
        [XmlAttribute]
        [Browsable(false)]
        public abstract string Name { get; set; }

        /// <summary>
        /// Implementations return an independent validator with equal settings.
        /// </summary>
        public abstract ValueValidator Copy();
    }
}
