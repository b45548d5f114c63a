/*
 * Adapts an EnumValue model for the tree editor. The possible values become a key-to-title
 * dictionary for display, and the selected value is read from and written back to the wrapped
 * model. Type compatibility is decided by the full set of key and title pairs, while equality is
 * left to EnumValue.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Configurer.CommonObjects.ValueTypes;
using System.Linq;
using PluginsCommonAccessLibrary;

namespace FenleLix.ViewModels.TreeViewModelDataTypes
{
    public class EnumerationViewModel : IEnumeration
    {
        private readonly EnumValue _enumeration;

        public Dictionary<int, string> Enumerations { get; set; }
        public KeyValuePair<int, string> SelectedValue
        {
            get
            {
                return new KeyValuePair<int, string>(_enumeration.SelectedValue.Value, _enumeration.SelectedValue.Title);
            }
            set
            {
                // A key that matches no possible value stores FirstOrDefault's default as the
                // selection.
                _enumeration.SelectedValue = _enumeration.ElementPossibleValues.FirstOrDefault(en => en.Value == value.Key);
            }
        }

        public EnumerationViewModel(EnumValue enumeration)
        {
            _enumeration = enumeration;
            // ToDictionary throws if two possible values share the same Value, so keys must be
            // distinct.
            Enumerations = enumeration.ElementPossibleValues.ToDictionary(en => en.Value, en => en.Title);
        }

        public object Clone()
        {
            // The clone gets its own EnumValue built from the same possible values and current
            // selection, so its selection is set on a separate EnumValue instance.
            return new EnumerationViewModel(
                new EnumValue(_enumeration.ElementPossibleValues, _enumeration.SelectedValue, 0));
        }

        public bool CompareType(ITypableValue value)
        {
            if (!(value is EnumerationViewModel))
            {
                return false;
            }
            EnumerationViewModel casted = (EnumerationViewModel)value;

            // Both dictionaries are sorted by key before SequenceEqual, so the order of the
            // possible values doesn't matter, but every key and title must match.
            return Enumerations.OrderBy(en=>en.Key).SequenceEqual(casted.Enumerations.OrderBy(en => en.Key));
        }

        public object ModelValue { get { return _enumeration; } }

        public ITypableValue NullValue =>
            new EnumerationViewModel(new EnumValue(_enumeration.ElementPossibleValues,
                new Configurer.CommonObjects.ValueTypes.Enum(string.Empty, int.MinValue), 0));

        public override bool Equals(object obj)
        {
            var casted = obj as EnumerationViewModel;
            return casted != null && _enumeration.Equals(casted.ModelValue);
        }

        protected bool Equals(EnumerationViewModel other)
        {
            return Equals(_enumeration, other._enumeration);
        }

        public override string ToString()
        {
            return _enumeration.ToString();
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((_enumeration != null ? _enumeration.GetHashCode() : 0) * 397) ^ (Enumerations != null ? Enumerations.GetHashCode() : 0);
            }
        }
    }
}
