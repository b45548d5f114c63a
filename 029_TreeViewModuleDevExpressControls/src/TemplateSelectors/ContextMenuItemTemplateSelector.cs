/*
 * Picks the separator template for context menu entries with no key gesture, command or glyph, and
 * the item template otherwise. An item that is not a ContextMenuViewModel makes the cast throw, so
 * the base selector decides.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TreeViewModule.DevExpressControls.ViewModels;

namespace TreeViewModule.DevExpressControls.TemplateSelectors
{
    public class ContextMenuItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ContextMenuItemTemplate { get; set; }
        public DataTemplate ContextMenuSeparatorTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            try
            {
                var context = (ContextMenuViewModel)item;

                // A null item also passes this test, since every null-conditional read yields
                // null.
                if (context?.KeyGesture == null && (context?.Command == null) && (context?.Glyph == null))
                    return ContextMenuSeparatorTemplate;

                return ContextMenuItemTemplate;
            }
            catch (Exception)
            {
                return base.SelectTemplate(item, container);
            }
        }
    }
}
