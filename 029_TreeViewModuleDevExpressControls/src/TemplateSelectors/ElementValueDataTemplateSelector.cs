/*
 * Chooses a WPF template for each DevExpress grid cell by its column caption and row type. The
 * Name column gets a plain or bold name template. Any column other than Name and Value shows one
 * of the row's attributes, with a template picked by that attribute's DataTemplate. The Value
 * column shows a node with a template named by its own DataTemplate. Templates are looked up by
 * key in the container's resources, with defaults when a key is missing.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using TreeViewModule.DevExpressControls.Properties;
using TreeViewModule.DevExpressControls.ViewModels;

namespace TreeViewModule.DevExpressControls.TemplateSelectors
{
    public class ElementValueDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            if (item is EditGridCellData && element != null && (string)((EditGridCellData)item).Column.HeaderCaption == PluginResources.NameTxt)
            {
                // Parameter and attribute rows use the plain name, and other node rows, such as
                // catalog rows, use the bold one.
                if (((EditGridCellData)item)?.RowData.Row is TreeNodeParameterViewModel ||
                    ((EditGridCellData)item)?.RowData.Row is TreeNodeAttributeViewModel)
                    return element.TryFindResource("NameTemplate") as DataTemplate;
                
                return element.TryFindResource("BoldNameTemplate") as DataTemplate;
            }

            // Captions here act as attribute names, so a cell finds an attribute only when its
            // column caption equals a key in the row's Attributes.
            if (item is EditGridCellData && element != null && (string)((EditGridCellData)item).Column.HeaderCaption != PluginResources.NameTxt && (string)((EditGridCellData)item).Column.HeaderCaption != PluginResources.ValueTxt)
            {
                var treeNodeParameterViewModel = ((EditGridCellData) item).RowData.Row as TreeNodeParameterViewModel;

                // FindResource throws when a key is absent, unlike TryFindResource, so
                // EmptyTemplate and DefaultTemplateAttribute must exist as resources.
                if (treeNodeParameterViewModel == null) return element.FindResource("EmptyTemplate") as DataTemplate;

                TreeNodeAttributeViewModel attribute;
                treeNodeParameterViewModel.Attributes.TryGetValue(((EditGridCellData) item).Column.HeaderCaption.ToString(), out attribute);
                
                if (attribute == null) return element.FindResource("DefaultTemplateAttribute") as DataTemplate;

                // Example: an attribute whose DataTemplate is Text resolves the key TextAttribute.
                var dataTemplate = element.TryFindResource(attribute.DataTemplate + "Attribute") as DataTemplate;

                return dataTemplate ?? (element.FindResource("DefaultTemplateAttribute") as DataTemplate);
            }

            if (element != null && ((item as EditGridCellData)?.RowData.Row is TreeNodeViewModel &&
                (item as EditGridCellData)?.RowData.Row != null &&
                (string)(item as EditGridCellData)?.Column.HeaderCaption == PluginResources.ValueTxt))
            {
                TreeNodeViewModel elem = (TreeNodeViewModel)((EditGridCellData)item).RowData.Row;

                var dataTemplate =
                    element.TryFindResource(elem.DataTemplate) as DataTemplate;

                return dataTemplate ?? (element.TryFindResource("DefaultTemplate") as DataTemplate);
            }

            // Cells outside these cases get DefaultTemplate, or null when the container is not a
            // FrameworkElement.
            return element?.TryFindResource("DefaultTemplate") as DataTemplate;
        }
    }
}
