/*
 * Wraps one configuration Attribute as a leaf node of the settings tree for binding. Value reads
 * and writes pass through a factory-built ITypableValue and the Attribute's model value. The
 * Attribute's own ValueChanged event comes back out as a Value property notification plus this
 * node's ValueChanged. IsChanged records edits made through the Value setter and drives Status.
 * IsVisible, IsEnabled and DataTemplate come from the Attribute's access rights, type and desired
 * view.
 */
namespace FenleLix.ViewModels.TreeViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    using Configurer.CommonObjects.ConfigurationClasses;

    using FenleLix.Factories;
    using FenleLix.InfrastructureLayer.Adapters.TemplateSelectors;

    using PluginsCommonAccessLibrary;

    using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

    public class AttributeViewModel : BaseTreeNodeViewModel, ITemplateElement, ITreeNodeAttribute, IDataErrorInfo
    {
        private readonly ITypableValueFactory _factory;
        private List<ITreeNode> _children = new List<ITreeNode>();
        private readonly ObservableCollection<IContextCommand> _contextCommand = new ObservableCollection<IContextCommand>();
        private bool _isChanged;

        public Attribute Attribute { get; private set; }

        public AttributeViewModel(Attribute attribute, ITypableValueFactory factory)
        {
            // Written as System.Guid because the Guid property declared below hides the type name
            // inside this class; each instance gets a fresh identifier.
            Guid = System.Guid.NewGuid();
            Attribute = attribute;
            // Changes made to the attribute elsewhere refresh bindings through
            // OnAttributeValueChanged but, unlike the Value setter, do not set IsChanged.
            attribute.ValueChanged += OnAttributeValueChanged;
            _factory = factory;
            ElementPossibleValues = new ObservableCollection<Enum>();
        }

        private void OnAttributeValueChanged(object sender, EventArgs e)
        {
            // Makes bindings read Value again, so the getter rebuilds the wrapper from the
            // attribute's current state.
            OnPropertyChanged(() => Value);
            OnValueChanged();
        }

        public object Guid { get; private set; }

        public string Name => Attribute.Name;

        public ITypableValue Value
        {
            // Each read asks the factory for a wrapper around the current Attribute rather than
            // returning a stored value.
            get => _factory.CreateITypableValue(Attribute);
            set
            {
                // Set before the model is written; the IsChanged and Status notifications fire
                // only on the first edit, because later assignments of true return early.
                IsChanged = true;
                Attribute.Value = value.ModelValue;
                OnValueChanged();
            }
        }

        public bool CompareType(ITreeNode node)
        {
            // A null node or any other node type fails the cast and yields false, so only two
            // attribute nodes compare their value types.
            var attributeNode = node as AttributeViewModel;
            if (attributeNode == null)
            {
                return false; 
            }

            return Value.CompareType(attributeNode.Value);
        }

        public List<ITreeNode> Children
        {
            // Starts empty and nothing in this class adds to it, so the attribute acts as a leaf.
            get { return _children; }
        }

        public ObservableCollection<IContextCommand> ContextCommand
        {
            get { return _contextCommand; }
        }

        public ObservableCollection<Enum> ElementPossibleValues { get; private set; }

        public bool IsChanged
        {
            get
            {
                return _isChanged;
            }
            set
            {
                if(IsChanged == value)
                {
                    return;
                }
                _isChanged = value;
                OnPropertyChanged(() => IsChanged);
                // Status is derived from IsChanged, so its binding must be refreshed here too.
                OnPropertyChanged(() => Status);
            }
        }

        public bool IsVisible
        {
            get
            {
                switch (Attribute.AccessRights)
                {
                    case AccessRights.Write:
                        return false;
                    case AccessRights.ExecuteCommand:
                        return false;
                    default:
                        return true;
                }
            }
        }

        public bool IsEnabled
        {
            get
            {
                // Only ReadWrite and Write allow editing; every other access right disables the
                // node.
                switch (Attribute.AccessRights)
                {
                        case AccessRights.ReadWrite:
                        return true;
                        case AccessRights.Write:
                        return true;
                        default:
                        return false;
                }           
            }
        }

        public Statuses Status
        {
            get
            {
                // Error is always empty here, so in practice Status is only Changed or Normal.
                if (!string.IsNullOrEmpty(Error))
                    return Statuses.Error;
                else if (IsChanged)
                    return Statuses.Changed;
                else return Statuses.Normal;
            }
        }

        public event EventHandler ValueChanged;

        private void OnValueChanged()
        {
            EventHandler handler = ValueChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        public ElementType ElementType
        {
            get { return Attribute.AttributeType; }
        }

        public ElementDesiredView DesiredView
        {
            get { return Attribute.DesiredView; }
        }

        public string this[string columnName] => "";

        public string Error => "";

        /// <summary>
        /// Toggle view takes precedence over type: a Toggle attribute yields "ToggleTemplate", any
        /// other the ElementType member name followed by "Template".
        /// </summary>
        public string DataTemplate => DesiredView == ElementDesiredView.Toggle ? DesiredView + "Template" : ElementType + "Template";

        public override string ToString()
        {
            // base.ToString is object.ToString here, so the result is the attribute name, an
            // arrow, then the full type name.
            return Name + " -> " + base.ToString();
        }
    }
}
