/*
 * Gives an editor the entry list of a copy of the bound enumeration, so the list it shows is not
 * the original instance's; ConvertBack passes the value through unchanged.
 */
using System;
using System.Globalization;
using PluginsCommonAccessLibrary;
using Jalmenex.UI.Framework.Converters;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class EnumCloneConverter : BaseMarkupCoverter<EnumCloneConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var clone = (value as IEnumeration)?.Clone() as IEnumeration;
            // A null or non-IEnumeration input, or a clone that is not an IEnumeration, results in
            // null.
            return clone?.Enumerations;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
