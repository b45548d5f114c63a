/*
 * Turns a bound collection of context menu view models into true when it has at least one element,
 * and false when it is empty, null or of another type.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using TreeViewModule.DevExpressControls.ViewModels;
using Jalmenex.UI.Framework.Converters;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class CollectionCountToBool : BaseMarkupCoverter<CollectionCountToBool>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var contextMenus = value as ObservableCollection<ContextMenuViewModel>;

            return contextMenus != null && contextMenus.Any();
        }
    }
}
