/*
 * Defines the nodes of a configuration tree: catalogs, attributes and parameters share a base that
 * holds a name, flat tree links, and option and attribute lists. A node points to its parent
 * through TreeParentId instead of holding children, and a Guid gives each node its own identity.
 * CreateFromTemplate builds a new node under the given ids from an existing one, with a fresh
 * Guid. Parameters also compute identity hashes from their communication settings and a value,
 * either as a wrapped int or as an MD5 hex string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.CommonConfiguration.ConfigurationSettings;
using Jalmenex.CommonConfiguration.Extensions;
using Jalmenex.CommonConfiguration.NodeAttributes;
using Jalmenex.CommonConfiguration.NodeOptions;
using Jalmenex.CommonConfiguration.Properties;
using Jalmenex.CommonConfiguration.ValueConversionSettings;
using Jalmenex.CommonConfiguration.ValueValidators;
using Attribute = Jalmenex.CommonConfiguration.TreeNodes.Attribute;

namespace Jalmenex.CommonConfiguration.TreeNodes
{
    [Serializable, System.Xml.Serialization.XmlInclude(typeof(Parameter)),
                   System.Xml.Serialization.XmlInclude(typeof(Attribute)),
                   System.Xml.Serialization.XmlInclude(typeof(Catalog))]
    public abstract class Node : INotifyPropertyChanged
    {
        #region Backing fields

        private string _name;

        #endregion

        [System.Xml.Serialization.XmlAttribute]
        [LocalizedDisplayName(nameof(Resources.Name))]
        [LocalizedCategory(nameof(Resources.Configurer))]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

#pragma warning disable 0649
        /// <summary>
        /// Excluded from XML, so it stays null after loading until code elsewhere sets it; Catalog
        /// and Parameter templates pass the same settings object on to their copies.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        internal NodeConfigurationSettings ConfigurationSettings { get; set; }
#pragma warning restore 0649

        [System.Xml.Serialization.XmlAttribute]
        [Browsable(false)]
        public int TreeId { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        [Browsable(false)]
        public int TreeParentId { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        [Browsable(false)]
        public Guid UniqueId { get; set; }

        [System.Xml.Serialization.XmlArray(ElementName = nameof(Options))]
        [Browsable(false)]
        public List<NodeOption> Options { get; set; }

        [System.Xml.Serialization.XmlArray(ElementName = nameof(Attributes))]
        [Browsable(false)]
        public List<NodeAttribute> Attributes { get; set; }

        #region Methods

        /// <summary>
        /// XmlSerializer calls this before writing Attributes and skips the list unless Options
        /// holds an option whose exact type is AttributesOption; a subclass of it would not count.
        /// </summary>
        public bool ShouldSerializeAttributes()
        {
            return Options.Any((option) => option.GetType() == typeof(AttributesOption));
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            return Name;
        }

        #endregion
        
        #region ctors

        /// <summary>
        /// Leaves Options and Attributes null for XmlSerializer to fill; when the Attributes
        /// element was not written, Attributes stays null after loading.
        /// </summary>
        protected Node()
        {
        }

        /// <summary>
        /// Starts both lists empty, so nodes built in code never hold null lists.
        /// </summary>
        protected Node(int treeId, int treeParentId, Guid uniqueId)
        {
            TreeId = treeId;
            TreeParentId = treeParentId;
            UniqueId = uniqueId;
            Options = new List<NodeOption>();
            Attributes = new List<NodeAttribute>();
        }

        #endregion

        #region IsPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each override returns a new node placed under the given ids with a freshly generated
        /// Guid.
        /// </summary>
        public abstract Node CreateFromTemplate(int id, int paranetId);
    }

    /// <summary>
    /// Атрибут в дереве
    /// </summary>
    [Serializable]
    public class Attribute : Node
    {
        #region ctors

        /// <summary>
        /// For serialization
        /// </summary>
        private Attribute()
        {
        }

        public Attribute(int id, int paranetId, Guid uniqueId) : base(id, paranetId, uniqueId)
        {
            Name = Resources.Attribute;
        }
        #endregion

        /// <summary>
        /// Only the ids and a new Guid carry over; the template's name, options and attributes are
        /// not copied, so the result gets the default localized name.
        /// </summary>
        public override Node CreateFromTemplate(int id, int paranetId)
        {
            return new Attribute(id, paranetId, Guid.NewGuid());
        }
    }

    /// <summary>
    /// Рубрика в дереве
    /// </summary>
    [Serializable]
    public class Catalog : Node
    {
        #region Properties

        /// <summary>
        /// Stored in XML under the name IsVisble as spelled, and starts true both for nodes built
        /// in code and for ones loaded without the attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        [LocalizedDisplayName(nameof(Resources.IsVisible))]
        [LocalizedCategory(nameof(Resources.Configurer))]
        public bool IsVisble { get; set; } = true;

        #endregion

        #region ctors

        /// <summary>
        /// For serialization
        /// </summary>
        private Catalog()
        {
        }

        public Catalog(int id, int paranetId, Guid uniqueId) : base(id, paranetId, uniqueId)
        {
            Name = Resources.Catalog;
        }
        #endregion

        /// <summary>
        /// The options list is new but holds the same option objects, and ConfigurationSettings is
        /// shared by reference; Attributes stays as the empty list the constructor made.
        /// </summary>
        public override Node CreateFromTemplate(int id, int paranetId)
        {
            return new Catalog(id, paranetId, Guid.NewGuid())
            {
                Name = this.Name,
                IsVisble = this.IsVisble,
                ConfigurationSettings = ConfigurationSettings,
                Options = new List<NodeOption>(Options)
            };
        }
    }

    /// <summary>
    /// Параметр
    /// </summary>
    [Serializable]
    public class Parameter : Node
    {
        #region Backing fields

        private ValueValidator _validator;
        private string _valueType;
        private object _defaultValue;

        #endregion

        #region Properties

        /// <summary>
        /// Parameter's own properties have plain setters and raise no PropertyChanged; only Name,
        /// inherited from Node, does.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        [LocalizedDisplayName(nameof(Resources.Suffix))]
        [LocalizedCategory(nameof(Resources.Configurer))]
        public string Suffix { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        [LocalizedDisplayName(nameof(Resources.IsOperative))]
        [LocalizedCategory(nameof(Resources.Configurer))]
        public bool IsOperative { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        [LocalizedDisplayName(nameof(Resources.IsReadOnly))]
        [LocalizedCategory(nameof(Resources.Configurer))]
        public bool IsReadOnly { get; set; }

        [LocalizedDisplayName(nameof(Resources.ValueType))]
        [LocalizedCategory(nameof(Resources.Value))]
        public string ValueType
        {
            get => _valueType;
            set => _valueType = value;
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [LocalizedDisplayName(nameof(Resources.DefaultValue))]
        [LocalizedCategory(nameof(Resources.Value))]
        public object DefaultValue
        {
            get => _defaultValue;
            set => _defaultValue = value;
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [LocalizedDisplayName(nameof(Resources.Validator))]
        [LocalizedCategory(nameof(Resources.Value))]
        public ValueValidator Validator
        {
            get => _validator;
            set => _validator = value;
        }

        [System.Xml.Serialization.XmlAttribute]
        [LocalizedDisplayName(nameof(Resources.DesiredView))]
        [LocalizedCategory(nameof(Resources.Value))]
        public string DesiredView { get; set; }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [LocalizedDisplayName(nameof(Resources.Communication))]
        [LocalizedCategory(nameof(Resources.Configurer))]
        public NodeCommunication Communication { get; set; }

        [Browsable(false)]
        public BaseConversationSettings Settings { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        [LocalizedDisplayName(nameof(Resources.IsVisible))]
        [LocalizedCategory(nameof(Resources.Configurer))]
        public bool IsVisible { get; set; } = true;

        #endregion

        #region ctors

        /// <summary>
        /// For serialization
        /// </summary>
        private Parameter()
        {

        }

        /// <summary>
        /// The default value is requested by type name from the settings' default value manager. If
        /// either link in that chain is null, the chain stops and the default value stays null.
        /// </summary>
        public Parameter(int id, int paranetId, Guid uniqueId, string valueType = "") : base(id, paranetId, uniqueId)
        {
            Name = Resources.Parameter;
            _valueType = valueType;
            _defaultValue = ConfigurationSettings?.DefaultValueManager?.TypeNameToValue(_valueType);
        }

        #endregion

        public override Node CreateFromTemplate(int id, int paranetId)
        {
            // A string default is duplicated with string.Copy so the new node holds its own string
            // instance; any other value is handed over as it is.
            var defVal = DefaultValue is string ? string.Copy((string)DefaultValue) : DefaultValue ;
            // Validator and Communication go through their own Copy and Clone calls, options go
            // into a new list of the same option objects, and every attribute is cloned, with a
            // null Attributes list treated as empty.
            return new Parameter(id, paranetId, Guid.NewGuid())
            {
                Suffix = Suffix,
                IsOperative = IsOperative,
                IsVisible = IsVisible,
                IsReadOnly = IsReadOnly,
                Validator = Validator?.Copy(),
                DefaultValue = defVal,
                Communication = (NodeCommunication)Communication?.Clone(),
                ValueType = ValueType,
                Name = Name,
                ConfigurationSettings = ConfigurationSettings,
                Options = new List<NodeOption>(Options),
                Attributes = new List<NodeAttribute>((Attributes ?? new List<NodeAttribute>())
                    .Select((attribute) => (NodeAttribute)attribute.Clone())
                    .ToList())
            };
        }

        #region Methods

        /// <summary>
        /// Combines the communication hash c and the value hash v, using DefaultValue when value is
        /// null, as 17 + c*23 + v*23 with int wrap-around. The value hash XORs the UTF-16 bytes of
        /// the value's invariant-culture text, starting from 17, so "A" gives 17^65^0 = 80. With a
        /// communication hash of 1, the result is 17 + 23 + 1840 = 1880.
        /// </summary>
        public virtual int GetIdentityHashCode(object value = null)
        {
            // Overflow is fine, just wrap
            unchecked
            {
                return 17 + Communication.GetIdentityHashCode() * 23 + 
                       (value != null ? value.CalculateHash() : DefaultValue.CalculateHash()) * 23;
            }
        }

        /// <summary>
        /// Formats the communication hash and the value, using DefaultValue when value is null, as
        /// invariant-culture text. It joins their UTF-16 bytes, hashes them with MD5, and returns
        /// 32 lowercase hex characters.
        /// </summary>
        public virtual string GetIdentityHashCodeMd5(object value = null)
        {
            return new List<object>
            {
                Communication.GetIdentityHashCode(),
                value ?? DefaultValue
            }.CalculateObjectCollectionHashMd5();
        }

        #endregion
    }
}
