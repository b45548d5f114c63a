/*
 * Maps a node's attribute dictionary to the raw model value of one named column for display, and
 * on edit rebuilds that attribute's typed value from the entered input. ColumnName and SourceValue
 * are dependency properties so XAML can bind them, and both should be set before a conversion
 * runs, because each direction reads them.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PluginsCommonAccessLibrary;
using TreeViewModule.DevExpressControls.ViewModels;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class AttributeConverter : DependencyObject, IValueConverter
    {
        public static DependencyProperty ColumnNameProperty =
            DependencyProperty.Register("ColumnName", typeof(string), typeof(AttributeConverter));

        public static DependencyProperty SourceValueProperty =
            DependencyProperty.Register("SourceValue", typeof(TreeNodeParameterViewModel), typeof(AttributeConverter));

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
            // A missing column leaves attr null, so the cell shows nothing instead of throwing.
            attributes.TryGetValue(ColumnName, out attr);
     
            if (attr == null || attr.Value == null) return null;
            return attr.Value.ModelValue;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Builds a new value of the same runtime type as the current one by passing the
                // edited value to a one-argument constructor. The existing value object is then
                // replaced, not changed in place.
                var createdValue = Activator.CreateInstance(SourceValue.Attributes[ColumnName].Value.GetType(), value);
                SourceValue.Attributes[ColumnName].Value = (ITypableValue) createdValue;
                return SourceValue.Attributes;
            }
            catch (Exception)
            {
                // A missing key, a type without a matching constructor or a failed cast leaves the
                // attribute as it was and returns the same dictionary.
                return SourceValue.Attributes;
            }
        }
    }
}
