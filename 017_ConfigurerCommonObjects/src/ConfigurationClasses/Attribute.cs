/*
 * Holds one named, typed value attached to a Parameter, with access rights, a view hint and
 * optional communication settings, serialized as a data contract. User assignments go through the
 * Value setter, which raises ValueChanged and, once an earlier value exists, marks the owning
 * Parameter with an EditedStatus and sets IsChanged. Values read from a device go through
 * UpdateValueFromDevice, which clears IsChanged instead. Status and both events stay out of
 * serialization.
 */
using System;
using System.Runtime.Serialization;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ValueTypes;

namespace Configurer.CommonObjects.ConfigurationClasses
{
    [DataContract]
    public sealed class Attribute
    {
        /// <summary>
        /// Backs Value; the field itself is not a data member, because the Value property carries
        /// it.
        /// </summary>
        private Object _value;
        [DataMember(IsRequired = false)]
        private Object _attributeDefaultValue;
        [DataMember(IsRequired = false)]
        private Object _attributeMaxValue;
        [DataMember(IsRequired = false)]
        private Object _attributeMinValue;
        private IStatus _status;

        public Attribute(string name, Object value, AccessRights readWriteRights, ElementType attributeType, ElementDesiredView desiredView = ElementDesiredView.None)
        {
            Name = name;
            _value = value;
            this.AccessRights = readWriteRights;
            AttributeType = attributeType;
            DesiredView = desiredView;
        }
        public Attribute(string name, Object value, AccessRights readWriteRights, ElementType attributeType, IAttributesCommunication attributesCommunications, ElementDesiredView desiredView = ElementDesiredView.None)
        {
            Name = name;
            _value = value;
            this.AccessRights = readWriteRights;
            AttributeType = attributeType;
            CommunicationParameters = attributesCommunications;
            DesiredView = desiredView;
        }            

        // parent parameter for working with parameter changes (changed )
        [DataMember]
        public Parameter ParentParameter { get; set; }
        [DataMember]
        public AccessRights AccessRights { get; private set; }
        [DataMember]
        public ElementType AttributeType { get; private set; }
        [DataMember]
        public ElementDesiredView DesiredView { get; private set; }
        [DataMember]
        public String Name { get; private set; }

        [DataMember]
        public Object Value
        {
            get { return _value; }
            set
            {
                // Equality is judged by the current value's Equals, so a null current value always
                // counts as a change.
                if (_value != null && _value.Equals(value))
                    return;

                // The old value is kept so the edit rule below can tell a first assignment from a
                // real change.
                var oldValue = _value;
                _value = value;
                OnValueChanged();

                // Only a change over an existing value counts as an edit: with a parent, setting 5
                // over null only raises ValueChanged, while setting 6 over 5 also gives the parent
                // an EditedStatus and sets IsChanged.
                if (ParentParameter != null && oldValue != null)
                {
                    ParentParameter.Status = new EditedStatus();
                    IsChanged = true;
                }
            }
        }

        [DataMember]
        public IAttributesCommunication CommunicationParameters { get; private set; }

        public string CheckForErrors()
        {

            return "";
        }

        /// <summary>
        /// Device values clear IsChanged and never touch the parent status; a null current
        /// value simply takes the new one.
        /// </summary>
        public void UpdateValueFromDevice(object value)
        {
            // Equals(object, object) is null-safe, so the change event fires only when the device
            // value really differs.
            bool isNotifyNeeded = !Equals(_value, value);
            _value = value;
            IsChanged = false;
            if (isNotifyNeeded)
            {
                OnValueChanged();
            }
        }

        [IgnoreDataMember]
        public IStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                // Every assignment raises StatusChanged, even when an equal status is set again.
                OnStatusChanged();
            }
        }
        public bool IsChanged { get; set; }
        public bool IsValueError { get; set; }

        /// <summary>
        /// NonSerialized on the backing field keeps event subscribers out of formatter
        /// serialization.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler ValueChanged;
        public void OnValueChanged()
        {
            ValueChanged?.Invoke(this, new EventArgs());
        }

        [field: NonSerialized]
        public event EventHandler StatusChanged;
        public void OnStatusChanged()
        {
            StatusChanged?.Invoke(this, new EventArgs());
        }
    }
}
