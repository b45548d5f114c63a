/*
 * Two-way converter for one attribute column of a parameter row. It shows the attribute's value as
 * uppercase hexadecimal and writes edited text back into the row's attribute dictionary. The bound
 * value is the attributes dictionary, and ColumnName picks the entry. ConvertBack uses the
 * bindable SourceValue row for this, not its input, so SourceValue must point at the same row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PluginsCommonAccessLibrary;
using TreeViewModule.DevExpressControls.ViewModels;

namespace TreeViewModule.DevExpressControls.Converters
{
    /// <summary>
    /// Derives from DependencyObject so ColumnName and SourceValue can be set through bindings in
    /// markup.
    /// </summary>
    public class AttributeHexConverter : DependencyObject, IValueConverter
    {
        public static DependencyProperty ColumnNameProperty = DependencyProperty.Register(
            "ColumnName",
            typeof(string),
            typeof(AttributeHexConverter));

        public string ColumnName
        {
            get { return (string)GetValue(ColumnNameProperty); }
            set { SetValue(ColumnNameProperty, value); }
        }

        public static DependencyProperty SourceValueProperty = DependencyProperty.Register(
            "SourceValue",
            typeof(TreeNodeParameterViewModel),
            typeof(AttributeHexConverter));

        public TreeNodeParameterViewModel SourceValue
        {
            get { return (TreeNodeParameterViewModel)GetValue(SourceValueProperty); }
            set { SetValue(SourceValueProperty, value); }
        }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value other than a Dictionary<string, TreeNodeAttributeViewModel> gives null.
            var attributes = value as Dictionary<string, TreeNodeAttributeViewModel>;

            if (attributes == null)
            {
                return null;
            }
            TreeNodeAttributeViewModel viewModel;
            // A missing key leaves viewModel null, so the next check returns null for that case
            // too.
            attributes.TryGetValue(ColumnName, out viewModel);
            if (viewModel?.Value == null)
            {
                return null;
            }
            try
            {
                // Example: a model value of 255 becomes "FF".
                var ulongNew = System.Convert.ToUInt64(viewModel.Value.ModelValue);
                return ulongNew.ToString("X");
            }
            catch (Exception)
            {
                // Values that Convert.ToUInt64 cannot handle, such as non-numeric text or a
                // negative number, are shown unchanged as the raw model value.
                return viewModel.Value.ModelValue;
            }
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Builds a new value of the current attribute value's runtime type, passing the
                // edited value to its constructor; hex text is first parsed and converted to the
                // type of the current model value, e.g. ulong or string. On any failure the
                // dictionary is returned untouched.
                var currentValue = SourceValue.Attributes[ColumnName].Value;
                object newValue = value;
                ulong parsedHex;
                if (value is string && ulong.TryParse((string)value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out parsedHex))
                {
                    newValue = System.Convert.ChangeType(parsedHex, currentValue.ModelValue.GetType(), CultureInfo.InvariantCulture);
                }
                // The attribute value's type must have a public constructor that takes one
                // argument of the new value's type, or this throws and the catch below returns the
                // dictionary unchanged.
                var typableValue = (ITypableValue)Activator.CreateInstance(currentValue.GetType(), newValue);
                SourceValue.Attributes[ColumnName].Value = typableValue;                
                // Returns the same dictionary instance, now updated in place, as the new source
                // value.
                return SourceValue.Attributes;

            }
            catch (Exception)
            {
                return SourceValue.Attributes;
            }
        }
    }
}
