/*
 * Supports a titled combo box. ComboBoxValues pairs a display title with an arbitrary value and
 * shows the title through ToString. TitledComboBoxViewModel holds the choices and the current
 * selection, starting with the first entry. Setting SelectedValue notifies ValueChanged
 * subscribers first, then raises change notifications for all properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace Jalmenex.UI.Framework.ViewModels
{
    public class ComboBoxValues
    {
        public ComboBoxValues(string title, object value)
        {
            Title = title;
            Value = value;
        }

        public string Title { get; }
        public object Value { get; }

        public override string ToString()
        {
            return Title;
        }
    }

    [POCOViewModel]
    public class TitledComboBoxViewModel
    {
        private ComboBoxValues _selectedValue;

        public TitledComboBoxViewModel(string title, List<ComboBoxValues> possibleValues)
        {
            Title = title;
            PossibleValues = possibleValues;
            // An empty list starts with no selection, and a null list makes FirstOrDefault throw
            // ArgumentNullException. ValueChanged is not raised for this initial choice.
            _selectedValue = possibleValues.FirstOrDefault();
        }

        public string Title { get; }
        public List<ComboBoxValues> PossibleValues { get; set; }

        public ComboBoxValues SelectedValue
        {
            get { return _selectedValue; }
            set
            {
                // ValueChanged fires with the selected Value as sender. If the selection is set to
                // null, the sender is null.
                _selectedValue = value;
                // Assigning the same item again still fires ValueChanged, because the setter does
                // not compare the new value with the current one.
                OnValueChanged();
                this.RaisePropertiesChanged();
            }
        }

        public event EventHandler ValueChanged;

        private void OnValueChanged()
        {
            ValueChanged?.Invoke(SelectedValue?.Value, EventArgs.Empty);
        }
    }
}
