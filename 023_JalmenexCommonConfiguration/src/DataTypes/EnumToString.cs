/*
 * Holds a named list of integer-identified values for XML storage and property-grid editing, with
 * a default taken from that list. Each constructor ends by pointing DefaultValue at the first
 * entry of Values, so an empty list gives a null default.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Jalmenex.CommonConfiguration.Extensions;
using Jalmenex.CommonConfiguration.Properties;

namespace Jalmenex.CommonConfiguration.DataTypes
{
    [Serializable]
    public class Enumeration
    {
        [Browsable(false)]
        [LocalizedDisplayName(nameof(Resources.DefaultValue))]
        public EnumValue DefaultValue { get; set; }

        [XmlArray(ElementName = nameof(Values))]
        [LocalizedDisplayName(nameof(Resources.Values))]
        public BindingList<EnumValue> Values { get; set; }


        public Enumeration(BindingList<EnumValue> values)
        {
            Values = new BindingList<EnumValue>(values);
            DefaultValue = Values.FirstOrDefault();
        }

        public Enumeration()
        {
            Values = new BindingList<EnumValue>();
            DefaultValue = Values.FirstOrDefault();
        }

        /// <summary>
        /// Builds new EnumValue objects with the same Id and Name, so edits to the copy leave the
        /// source entries alone. DefaultValue becomes the first copy, not the default chosen in the
        /// source.
        /// </summary>
        public Enumeration(Enumeration enumeration)
        {
            Values = new BindingList<EnumValue>();
            foreach(var val in enumeration.Values)
                Values.Add(new EnumValue { Id = val.Id, Name = val.Name });
            DefaultValue = Values.FirstOrDefault();
        }

        public override string ToString()
        {
            return $"{nameof(Enumeration)}";
        }
    }

    [Serializable]
    public class EnumValue
    {
        [XmlAttribute]
        [LocalizedDisplayName(nameof(Resources.Value))]
        public int Id { get; set; }

        [XmlAttribute]
        [LocalizedDisplayName(nameof(Resources.Name))]
        public string Name { get; set; }
    }
}
