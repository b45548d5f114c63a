/*
 * A validator that stores a maximum length as an XML attribute. GetValidators gives string
 * parameters a limit of 50.
 */
namespace Jalmenex.CommonConfiguration.ValueValidators
{
    using System;
    using Extensions;
    using System.Xml.Serialization;

    [Serializable]
    public class StringLengthValidator : ValueValidator
    {
        [XmlAttribute] public override string Name { get; set; } = "StringLengthValidator";

        [XmlAttribute]
        [LocalizedDisplayName("MaxLength")]
        public int MaxLength { get; set; }

        public StringLengthValidator(int length)
        {
            MaxLength = length;
        }

        /// <summary>
        /// Used by XmlSerializer. MaxLength stays 0 until the attribute is read.
        /// </summary>
        public StringLengthValidator()
        {
        }

        /// <summary>
        /// Returns an independent validator with the same MaxLength.
        /// </summary>
        public override ValueValidator Copy()
        {
            return new StringLengthValidator(MaxLength);
        }

        public override string ToString()
        {
            return Properties.Resources.StringLengthValidator;
        }
    }
}
