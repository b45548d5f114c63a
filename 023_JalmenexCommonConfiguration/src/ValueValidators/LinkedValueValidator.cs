/*
 * A validator that carries a list of linked Guids and a list of linked values of type T. Both are
 * serialized as wrapped XML arrays.
 */
namespace Jalmenex.CommonConfiguration.ValueValidators
{
    using System;
    using Extensions;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [Serializable]
    public class LinkedValueValidator<T> : ValueValidator
    {
        [XmlAttribute] public override string Name { get; set; } = "LinkedValueValidator";

        [XmlArray(ElementName = "LinkedIds")]
        [LocalizedDisplayName("LinkedIds")]
        public List<Guid> LinkedIds { get; set; }

        [XmlArray(ElementName = "LinkedValues")]
        [LocalizedDisplayName("LinkedValues")]
        public List<T> LinkedValues { get; set; }

        /// <summary>
        /// Both lists start empty, so new instances, including those XmlSerializer creates, begin
        /// with empty lists.
        /// </summary>
        public LinkedValueValidator()
        {
            LinkedIds = new List<Guid>();
            LinkedValues = new List<T>();
        }

        /// <summary>
        /// Copies into new lists, so adding to the copy leaves the original unchanged. The elements
        /// themselves are not cloned.
        /// </summary>
        public override ValueValidator Copy()
        {
            return new LinkedValueValidator<T>
            {
                LinkedIds = new List<Guid>(LinkedIds),
                LinkedValues = new List<T>(LinkedValues)
            };
        }

        public override string ToString()
        {
            return Properties.Resources.LinkedValueValidator;
        }
    }
}
