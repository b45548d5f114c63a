/*
 * Holds an enum selection together with the list of possible entries. Two instances are equal when
 * they list the same entries in the same order and share the selection, where entries compare by
 * both title and code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Configurer.CommonObjects.ValueTypes
{
    [DataContract]
    public class EnumValue
    {
        public EnumValue(IReadOnlyList<Enum> elementPossibleValues, Enum selectedValue, int deviceValueShift = 0)
        {
            ElementPossibleValues = elementPossibleValues;
            SelectedValue = selectedValue;
        }

        [DataMember]
        public IReadOnlyList<Enum> ElementPossibleValues { get; private set; }
        
        /// <summary>
        /// SelectedValue is settable and feeds GetHashCode, so changing it changes the hash of an
        /// instance already stored in a set or used as a key.
        /// </summary>
        [DataMember]
        public Enum SelectedValue { get; set; }

        public override string ToString()
        {
            return SelectedValue.ToString();
        }

        public override bool Equals(object obj)
        {
            var anotherDeviceValue = obj as EnumValue;
            if (anotherDeviceValue == null)
                return false;

            // Entries use the struct's default field-by-field equality, so the same code under
            // another title counts as different.
            return ElementPossibleValues.SequenceEqual(anotherDeviceValue.ElementPossibleValues) && SelectedValue.Equals(anotherDeviceValue.SelectedValue);
        }

        protected bool Equals(EnumValue other)
        {
            return ElementPossibleValues.SequenceEqual(other.ElementPossibleValues) && SelectedValue.Equals(other.SelectedValue);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Built from the selection only, so values that Equals finds equal hash alike.
                return SelectedValue.GetHashCode() * 397;
            }
        }
    }
}
