using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using WatchModule.DevExpressControls.ViewModels;

namespace WatchModule.DevExpressControls.Views
{
    /// <summary>
    /// The value cell's template: "Watch" + the watched value's template name, looked up from the
    /// cell up to the application's resources (the configurer keeps its enumeration, fixed-point
    /// and bit-mask templates there), else the plain text template.
    /// </summary>
    public class WatchValueTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            var row = (item as EditGridCellData)?.RowData.Row as WatchRowViewModel;
            var template = row == null ? null : element?.TryFindResource("Watch" + row.DataTemplate) as DataTemplate;
            return template ?? element?.TryFindResource("WatchDefaultTemplate") as DataTemplate;
        }
    }
}
