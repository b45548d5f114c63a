/*
 * One-way converter that shows an enumeration's selected entry. It returns the entry only when its
 * key is present in the enumeration's own entry list. In every other case it returns
 * Binding.DoNothing, so the target keeps its current value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using PluginsCommonAccessLibrary;
using Jalmenex.UI.Framework.Converters;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class EnumConverter : BaseMarkupCoverter<EnumConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                IEnumeration enumeration = value as IEnumeration;
                if (enumeration == null)
                {
                    return Binding.DoNothing;
                }
                var selectedValue = enumeration.SelectedValue;
                // Example: a selected key 3 that is missing from Enumerations yields DoNothing
                // instead of a pair the editor's list cannot show.
                return enumeration.Enumerations.ContainsKey(selectedValue.Key) ? enumeration?.SelectedValue : Binding.DoNothing;
            }
            catch (Exception)
            {
                return Binding.DoNothing;
            }

        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning DoNothing means the source is never updated through this converter.
            return Binding.DoNothing;
        }
    }
}
