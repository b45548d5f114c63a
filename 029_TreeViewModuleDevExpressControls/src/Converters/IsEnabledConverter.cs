/*
 * One-way converter that decides whether an attribute cell can be edited. It looks up ColumnName
 * in the bound attributes dictionary and returns that attribute's IsEnabled flag. A non-dictionary
 * input or a missing key gives false. Because the class is a DependencyObject, ColumnName and
 * SourceValue can be bound from markup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TreeViewModule.DevExpressControls.ViewModels;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class IsEnabledConverter : DependencyObject, IValueConverter
    {
        public static DependencyProperty ColumnNameProperty = DependencyProperty.Register(
            "ColumnName",
            typeof(string),
            typeof(IsEnabledConverter));

        public string ColumnName
        {
            get { return (string)GetValue(ColumnNameProperty); }
            set { SetValue(ColumnNameProperty, value); }
        }

        public static DependencyProperty SourceValueProperty = DependencyProperty.Register(
            "SourceValue",
            typeof(TreeNodeParameterViewModel),
            typeof(IsEnabledConverter));

        public TreeNodeParameterViewModel SourceValue
        {
            get { return (TreeNodeParameterViewModel)GetValue(SourceValueProperty); }
            set { SetValue(SourceValueProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var attributes = value as Dictionary<string, TreeNodeAttributeViewModel>;
            if (attributes == null)
            {
                return false;
            }

            TreeNodeAttributeViewModel viewModel;

            // TryGetValue is checked first, so IsEnabled is only read when the key exists; a key
            // that maps to a null view model would still throw here.
            return attributes.TryGetValue(ColumnName, out viewModel) && viewModel.IsEnabled;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Writing back is not supported, so the binding must be one-way.
            throw new NotSupportedException();
        }
    }
}
