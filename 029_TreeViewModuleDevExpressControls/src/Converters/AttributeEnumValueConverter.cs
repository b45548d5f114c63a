/*
 * Does the same column lookup and edit write-back as the plain attribute converter, but for
 * display it prefers the text of an enumeration's selected entry. Convert returns null when the
 * input is not an attribute dictionary or the column has no value. It returns the selected entry's
 * value as a string when the value is an IEnumeration whose selected key is among its
 * Enumerations. In every other case, including an exception while reading the enumeration, it
 * returns the raw ModelValue.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PluginsCommonAccessLibrary;
using TreeViewModule.DevExpressControls.Properties;
using TreeViewModule.DevExpressControls.ViewModels;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class AttributeEnumValueConverter : DependencyObject, IValueConverter
    {
        public static DependencyProperty ColumnNameProperty =
            DependencyProperty.Register("ColumnName", typeof(string), typeof(AttributeEnumValueConverter));

        public static DependencyProperty SourceValueProperty =
            DependencyProperty.Register("SourceValue", typeof(TreeNodeParameterViewModel), typeof(AttributeEnumValueConverter));

        public string ColumnName
        {
            get { return (string)this.GetValue(ColumnNameProperty); }
            set { this.SetValue(ColumnNameProperty, value); }
        }

        public TreeNodeParameterViewModel SourceValue
        {
            get { return (TreeNodeParameterViewModel) this.GetValue(SourceValueProperty); }
            set { this.SetValue(SourceValueProperty, value); }
        }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var attributes = value as Dictionary<string, TreeNodeAttributeViewModel>;

            if (attributes == null) return null;

            TreeNodeAttributeViewModel attr;
            attributes.TryGetValue(ColumnName, out attr);

            if (attr == null || attr.Value == null) return null;

            try
            {
                var enums = attr.Value as IEnumeration;
                // Values that are not enumerations display exactly as in the plain converter.
                if (enums == null) return attr.Value.ModelValue;

                var keyValuePair = enums.SelectedValue;
                // Example: with defined keys 1 and 2 and a selected key of 3, the raw ModelValue
                // is shown.
                if (enums.Enumerations.ContainsKey(keyValuePair.Key))
                    return enums?.SelectedValue.Value.ToString();

                return attr.Value.ModelValue;
            }
            catch (Exception) { return attr.Value.ModelValue; }
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // An edit is written back by building a new value of the current value's type from
                // the edited input. On any failure the catch returns the dictionary unchanged.
                var createdValue = Activator.CreateInstance(SourceValue.Attributes[ColumnName].Value.GetType(), value);
                SourceValue.Attributes[ColumnName].Value = (ITypableValue)createdValue;
                return SourceValue.Attributes;
            }
            catch (Exception)
            {
                return SourceValue.Attributes;
            }
        }
    }
}
