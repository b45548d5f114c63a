/*
 * Formats a hex string for display by inserting a space every two characters, counting from the
 * right, and padding an odd-length string with a leading zero. Non-string input gives "00".
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Controls;
using PluginsCommonAccessLibrary.BaseValueTypes;
using Jalmenex.UI.Framework.Converters;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class HexDisplayConverter : BaseMarkupCoverter<HexDisplayConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var itemToShow = value as string;

            if (itemToShow != null)
            {
                var builder = new StringBuilder(itemToShow);
                // Strings of up to two characters are returned unchanged.
                if (itemToShow.Length > 2)
                {
                    // Inserting from right to left keeps the earlier positions valid; "ABCDE"
                    // becomes "A BC DE" after the loop.
                    for (int index = itemToShow.Length - 2; index > 0; index -= 2)
                    {
                        builder.Insert(index, ' ');
                    }

                    if (itemToShow.Length%2 != 0)
                    {
                        // The leading zero completes the first pair, so "A BC DE" becomes "0A BC
                        // DE".
                        builder.Insert(0, '0');
                    }
                }
                return builder.ToString();
            }

            return "00";
        }
    }
}
