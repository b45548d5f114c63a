/*
 * Models attributes that can hang off a tree node: a base type with change notification and
 * cloning, a boolean attribute addressed by register and bit, and a factory that maps a type name
 * to a stored instance. XmlInclude on the base lets XmlSerializer write and read BooleanAttribute
 * inside lists typed as NodeAttribute. Node templates are copied by calling Clone on each
 * attribute, so a concrete attribute has to override it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalmenex.CommonConfiguration.NodeAttributes
{
    #region Base class

    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(BooleanAttribute))]
    public class NodeAttribute: INotifyPropertyChanged, ICloneable
    {
        #region IsPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// The base throws NotSupportedException, so cloning an attribute list fails on any entry
        /// whose type does not override this.
        /// </summary>
        public virtual object Clone()
        {
            throw new NotSupportedException();
        }
    }

    #endregion

    #region Specific attrubutes objects

    [Serializable]
    public class BooleanAttribute : NodeAttribute
    {
        #region backing fields

        private string _name = "";
        private ushort _modbusRegister;
        private byte _bitIndex;

        #endregion

        #region Props

        [System.Xml.Serialization.XmlAttribute]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public ushort ModbusRegister
        {
            get => _modbusRegister;
            set
            {
                _modbusRegister = value;
                OnPropertyChanged(nameof(ModbusRegister));
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public byte BitIndex
        {
            get => _bitIndex;
            set
            {
                _bitIndex = value;
                OnPropertyChanged(nameof(BitIndex));
            }
        }

        #endregion

        #region ctors

        /// <summary>
        /// Assigns through the property setters, so PropertyChanged is raised for each field,
        /// though no handler can be attached yet.
        /// </summary>
        public BooleanAttribute(string name, ushort modbusRegister, byte bitIndex)
        {
            Name = name;
            ModbusRegister = modbusRegister;
            BitIndex = bitIndex;
        }

        public BooleanAttribute()
        {

        }

        #endregion

        /// <summary>
        /// Copies the three values into a new instance; PropertyChanged subscribers are not carried
        /// over.
        /// </summary>
        public override object Clone()
        {
            return new BooleanAttribute()
            {
                Name = Name,
                ModbusRegister = ModbusRegister,
                BitIndex = BitIndex
            };
        }
    }

    #endregion

    #region Factory

    public static class ParameterAttributeFactory
    {
        private static readonly Dictionary<string, NodeAttribute> AttributesTypes = new Dictionary
            <string, NodeAttribute>
            {
                { "Bool", new BooleanAttribute() }
            };

        /// <summary>
        /// A key missing from the table falls back to the "Bool" entry. The stored instance itself
        /// is returned, so every call for the same type gives the same object. A null key makes
        /// ContainsKey throw ArgumentNullException.
        /// </summary>
        public static NodeAttribute CreateAttribute(string attributeType)
        {
            if (!AttributesTypes.ContainsKey(attributeType))
                return AttributesTypes["Bool"];
            return AttributesTypes[attributeType];
        }
    }

    #endregion
}
