/*
 * Models one configurable device parameter: its typed value, access rights, attributes, options,
 * communication settings, validator and place in a ParameterCatalogue tree. User edits go through
 * the Value setter, which validates and sets an ErrorStatus or EditedStatus. Values read from a
 * device go through UpdateValueFromDevice, which clears IsChanged and leaves only an error status
 * or none. Copy and paste checks, cloning and the id getters serve Clipboard and DeviceBackuper,
 * and OnDeserialized rebuilds state that serialization skips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.DataValidators;
using Configurer.CommonObjects.Helpers;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.Options;
using Configurer.CommonObjects.ValueTypes;
using FenleLix.Localization.Properties;

namespace Configurer.CommonObjects.ConfigurationClasses
{
    [DataContract(IsReference = true)]
    public class Parameter : ICloneable, IDeviceLocales, IClipboardItem
    {
        [DataMember]
        private Object _value;
        private Boolean _isValueError;
        [DataMember]
        private IValidator _validator;
        private IStatus _status;

        public Parameter(String name, String noName, IEnumerable<int> locales, AccessRights readWriteRights, ElementType parameterType, IEnumerable<Attribute> attributes, IEnumerable<IOption> options, IParametersCommunication comParams,
            Object value, ParameterCatalogue parent, IValidator validator = null, ElementDesiredView desiredView = ElementDesiredView.None, string suffix = "", bool isOpearive = false, Guid? id = null)
        {
            this.AccessRights = readWriteRights;
            ParameterType = parameterType;
            DesiredView = desiredView;
            Locales = locales;
            Name = name;
            NoName = noName;
            Suffix = suffix;
            CommunicationParameters = comParams;
            // Options is copied into a new list, while Attributes and Locales keep the caller's
            // sequences.
            Options = new List<IOption>(options);
            Attributes = attributes;
            _value = value;
            _validator = validator;
            IsOperative = isOpearive;
            Parent = parent;
            // A missing or empty id gets a fresh Guid; Clone passes Id through, so a clone keeps
            // the same identity.
            Id = !id.HasValue || id == Guid.Empty ? Guid.NewGuid() : id.Value;
        }

        /// <summary>
        /// Short form: NoName equals name, with no locales, attributes, options or validator, and
        /// read-write access.
        /// </summary>
        public Parameter(string name, ElementType parameterType, IParametersCommunication comParams, object value, ParameterCatalogue parent = null)
            : this(name, name, new int[0], AccessRights.ReadWrite, parameterType, new Attribute[0], new IOption[0], comParams, value, parent)
        {
        }

        [DataMember]
        public IEnumerable<Attribute> Attributes { get; private set; }
        [DataMember]
        public bool IsOperative { get; private set; }
        [DataMember]
        public AccessRights AccessRights { get; private set; }
        [DataMember]
        public ElementType ParameterType { get; private set; }
        [DataMember]
        public ElementDesiredView DesiredView { get; private set; }
        [DataMember]
        public String Name { get; private set; }
        [DataMember]
        public string Suffix { get; private set; }
        [DataMember]
        public ParameterCatalogue Parent { get; private set; }

        public Object Value
        {
            get { return _value; }
            set
            {
                // if a new value matches the old value do not rise events and do not sign as "edited"
                if (object.Equals(_value, value))
                    return;

                _value = value;
                // ValueChanged fires before validation, so its handlers still see the previous
                // IsValueError, ErrorText and Status.
                OnValueChanged();

                // if validator is specified validate the value
                if (_validator != null)
                {
                    IsValueError = !_validator.Validate(value);
                    // Set after IsValueError because that setter empties ErrorText when given
                    // false.
                    ErrorText = _validator.LastErrorMessage;
                }
                // Without a validator IsValueError keeps its earlier value, so this choice follows
                // the last validation; an accepted edit marks the parameter changed, a rejected
                // one does not.
                if (IsValueError)
                {
                    Status = new ErrorStatus();
                }
                else
                {
                    Status = new EditedStatus();
                    IsChanged = true;
                }
            }
        }

        [DataMember]
        public Boolean IsValueError
        {
            get { return _isValueError; }
            set
            {
                _isValueError = value;
                // Clearing the error also clears its text; setting true leaves ErrorText for the
                // caller to fill.
                if (!value) ErrorText = string.Empty;
            }
        }
        [DataMember]
        public String ErrorText { get; private set; }
        [DataMember]
        public IParametersCommunication CommunicationParameters { get; private set; }
        [DataMember]
        public Guid Id { get; private set; }
        [DataMember]
        public IEnumerable<IOption> Options { get; private set; }
        /// <summary>
        /// Joins the catalogue path and the name, trimming leading dots: a parent FullName of ""
        /// and Name "Speed" give "Speed". Parent must not be null.
        /// </summary>
        public string FullName => (Parent.FullName + "." + Name).TrimStart('.');

        public bool IsChanged { get; set; }

        [IgnoreDataMember]
        public IStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnStatusChanged();
            }
        }
        [DataMember]
        public IEnumerable<int> Locales { get; private set; }
        [DataMember]
        public string NoName { get; private set; }

        /// <summary>
        /// Get value range from Validator
        /// </summary>
        public Tuple<object, object> GetRange()
        {
            return ParameterRangeHelper.GetRange(_validator);
        }

        public ParameterUpdateResult UpdateValueFromDevice(object value)
        {
            var result = ParameterUpdateResult.Success;
            // The previous error text lets a changed message be reported even when the status
            // stays equivalent.
            var prevErrorText = ErrorText;
            // A null current value counts as a change unless the new value is null too.
            bool isNotifyNeeded = !object.Equals(_value, value);
            _value = value;
            // Stays null unless validation fails, so a device read clears an EditedStatus left by
            // a user edit.
            IStatus newStatus = null;
            IsChanged = false;

            if (_validator != null)
            {
                IsValueError = !_validator.Validate(value);
                // Enum parameters always raise ValueChanged; an out-of-range enum value is
                // replaced by the Value of the attribute named by the default-value resource, or
                // null if there is none, and the result reports OutOfRange.
                if (ParameterType == ElementType.Enum)
                {
                    isNotifyNeeded = true;
                    if (IsValueError)
                    {
                        var enumDefault = Attributes.FirstOrDefault(attribute => attribute.Name == Resources.ConfigurationProtocol_DefaultValueModificator)?.Value;
                        _value = enumDefault;
                        result = ParameterUpdateResult.OutOfRange;
                    }
                }
                // Copied after IsValueError, so the validator's message wins over the clearing
                // done by that setter.
                ErrorText = _validator.LastErrorMessage;
                if (IsValueError)
                    newStatus = new ErrorStatus();
            }

            // Status is replaced only when the new one differs by reference and by Equals; since
            // statuses compare by Name, ErrorStatus over ErrorStatus is kept and a changed
            // non-empty error text raises just StatusChanged. Example: an EditedStatus with an
            // accepted value becomes null.
            if (_status != newStatus && !(_status?.Equals(newStatus) ?? false))
            {
                Status = newStatus;
            }
            else if (!string.IsNullOrEmpty(ErrorText) && prevErrorText != ErrorText)
            {
                OnStatusChanged();
            }


            //if we have a new data from the device - raise an event that the value is changed
            if (isNotifyNeeded)
                OnValueChanged();

            return result;
        }

        /// <summary>
        /// Compares structure rather than values: equal communication parameters, the same type,
        /// for enums the same number of possible values, the same number of attributes, and equal
        /// validators or both none.
        /// </summary>
        public bool ParameterTypeEquality(Parameter otherParameter)
        {
            var communicationEquality = CommunicationParameters.Equals(otherParameter.CommunicationParameters);
            var parameterTypeEquality = ParameterType == otherParameter.ParameterType;

            if (parameterTypeEquality && ParameterType == ElementType.Enum)
            {
                var thisValue = Value as EnumValue;
                var otherValue = otherParameter.Value as EnumValue;

                parameterTypeEquality = thisValue?.ElementPossibleValues.Count == otherValue?.ElementPossibleValues.Count;
            }

            var attributesEquality = Attributes.Count() == otherParameter.Attributes.Count();

            // A missing validator here matches only a missing validator there; otherwise this
            // validator's Equals decides.
            bool validatorEquals = otherParameter._validator == null; ;
            if (_validator != null)
                validatorEquals = _validator.Equals(otherParameter._validator);

            return communicationEquality && parameterTypeEquality && attributesEquality && validatorEquals;
        }

        /// <summary>
        /// ReadWrite, Read and Write allow copying; None does not.
        /// </summary>
        public bool IsCopyAvailable()
        {
            return this.AccessRights == AccessRights.ReadWrite || this.AccessRights == AccessRights.Read || this.AccessRights == AccessRights.Write;
        }

        /// <summary>
        /// Paste needs this parameter's access to allow copying, the same type, and for enums the
        /// same possible-value titles in the same order: [Off, On] accepts [Off, On] but not [On,
        /// Off].
        /// </summary>
        public bool IsPasteAvailable(Parameter otherParameter)
        {
            if (otherParameter == null) return false;
            var accessEquality = this.AccessRights == AccessRights.ReadWrite || this.AccessRights == AccessRights.Read || this.AccessRights == AccessRights.Write;
            var parameterTypeEquality = ParameterType == otherParameter.ParameterType;

            if (parameterTypeEquality && ParameterType == ElementType.Enum)
            {
                var thisValue = Value as EnumValue;
                var otherValue = otherParameter.Value as EnumValue;

                // When neither value is an EnumValue both counts are null, the loop runs zero
                // times and the types count as equal.
                if (thisValue?.ElementPossibleValues.Count != otherValue?.ElementPossibleValues.Count)
                {
                    parameterTypeEquality = false;
                }
                else
                {
                    for (int i = 0; i < (thisValue?.ElementPossibleValues?.Count ?? 0); i++)
                    {
                        parameterTypeEquality &= thisValue.ElementPossibleValues[i].Title == otherValue.ElementPossibleValues[i].Title;
                    }
                }
            }

            return accessEquality && parameterTypeEquality;
        }

        public bool IsCatalogVisible()
        {
            return IsParentCatalogVisible(Parent);
        }

        /// <summary>
        /// Walks up the catalogue chain and returns false at the first ancestor with
        /// AccessRights.None; reaching the root without one gives true.
        /// </summary>
        private static bool IsParentCatalogVisible(ParameterCatalogue catalog)
        {
            if (catalog.AccessRights == AccessRights.None)
                return false;

            return catalog.Parent != null ? IsParentCatalogVisible(catalog.Parent) : true;
        }

        [field: NonSerialized]
        public event EventHandler StatusChanged;
        public void OnStatusChanged()
        {
            StatusChanged?.Invoke(this, new EventArgs());
        }

        [field: NonSerialized]
        public event EventHandler ValueChanged;
        public void OnValueChanged()
        {
            ValueChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// DataContractSerializer runs no constructors and _status is not serialized, so after
        /// loading, older validator and value forms are upgraded and a saved error is shown again
        /// as an ErrorStatus.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            if (ValidatorUpdater.IsNeedToUpdate(_validator))
                _validator = ValidatorUpdater.Update(_validator);

            if (ValueUpdater.IsNeedToUpdate(_value))
                _value = ValueUpdater.Update(_value);

            if (IsValueError)
                Status = new ErrorStatus();
        }

        public void UpdateName(string newName)
        {
            Name = newName;
        }

        public override string ToString()
        {
            // base.ToString() yields the type's full name, so the result is the name, " -> ", then
            // that type name.
            return Name + " -> " + base.ToString();
        }


        public object Clone()
        {
            // The clone keeps the Id, validator and Value reference, gets its own Options list and
            // drops trailing NUL characters from Name; Status, IsChanged, error state and event
            // handlers are not copied.
            return new Parameter(Name.TrimEnd('\0'), NoName, Locales, AccessRights, ParameterType, Attributes, Options, CommunicationParameters, Value, Parent, _validator, DesiredView, Suffix, IsOperative, Id);
        }

        public object GetValue()
        {
            return Value;
        }

        public ParameterCatalogue GetParent()
        {
            return Parent;
        }

        public object GetId()
        {
            return Id;
        }

        public object GetCommunicationId()
        {
            // Clipboard.GetClipboardItemById matches on this value.
            return CommunicationParameters.Id;
        }

        public object GetAdditionalId()
        {
            // Only an option whose type is exactly AdditionalIdOption counts; without one the
            // result is null, which Clipboard lookups treat as no match.
            return (Options.FirstOrDefault(option => option.GetType() == typeof(AdditionalIdOption)) as AdditionalIdOption)?.Id;
        }
    }
}
