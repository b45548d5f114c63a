/*
 * Picks a column's DataTemplate from the container's resources by name.
 */
using System.Windows;
using System.Windows.Controls;
using CalibrationCaseCommon.ViewModels.GridViewModel;

namespace CalibrationCaseCommon.Views.ViewHelper
{
    public class ColumnTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var column = item as GridColumnViewModel;
            // Settings "Number" gives the key "NumberColumnTemplate"; a non-empty TemplateName
            // overrides it, and a missing key makes FindResource throw.
            var name = column?.Settings + "ColumnTemplate";
            if (!string.IsNullOrEmpty(column?.TemplateName))
                name = column.TemplateName;
            return (DataTemplate)((Control)container).FindResource(name);
        }
    }
}
