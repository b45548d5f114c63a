/*
 * A selectable list of id and name pairs with a default choice. Each constructor fills Values
 * first and then sets DefaultValue to the first entry, or to null when the list is empty.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using JetBrains.Annotations;

namespace Calibration.Configuration.DataTypes
{
    /// <summary>
    /// Перечисляемый тип - для работы выбора параметров
    /// </summary>
    /// 
    [Serializable]
    public class Enumeration
    {
        /// <summary>
        /// Значение по умолчанию
        /// </summary>
        /// 
        [CanBeNull]
        [Browsable(false)]
        public EnumValue DefaultValue { get; set; }

        /// <summary>
        /// Множество объектов перечисления
        /// </summary>
        /// 
        [NotNull]
        [XmlArray("Values")]
        public BindingList<EnumValue> Values { get; set; }

        public Enumeration(BindingList<EnumValue> values)
        {
            // BindingList built from an IList wraps that list rather than copying it, so later
            // changes to the passed list show through Values. A null argument throws
            // ArgumentNullException.
            Values = new BindingList<EnumValue>(values);
            DefaultValue = Values.FirstOrDefault();
        }

        public Enumeration()
        {
            Values = new BindingList<EnumValue>();
            DefaultValue = Values.FirstOrDefault();
        }

        /// <summary>
        /// Copy constructor: each EnumValue is recreated with the same Id and Name, so the copy
        /// shares no items with the source. Its default becomes the copy's first item, not the
        /// source's DefaultValue.
        /// </summary>
        public Enumeration(Enumeration enumeration)
        {
            Values = new BindingList<EnumValue>();

            foreach (EnumValue item in enumeration.Values)
            {
                Values.Add(new EnumValue { Id = item.Id, Name = item.Name });
            }

            DefaultValue = Values.FirstOrDefault();
        }

        public override string ToString() => "Enumeration";
    }

    /// <summary>
    /// Один элемент перечисления
    /// </summary>
    /// 
    [Serializable]
    public class EnumValue
    {
        [XmlAttribute]
        public int Id { get; set; }

        /// <summary>
        /// Имя перечислителя
        /// </summary>
        /// 
        [XmlAttribute]
        public string Name { get; set; }
    }
}
