/*
 * Code-behind for the device info view. Whenever a grid's items source changes, its columns are
 * fitted to their content and any selection is cleared.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace FenleLix.Views
{
    /// <summary>
    /// Interaction logic for DeviceInfoView.xaml
    /// </summary>
    public partial class DeviceInfoView
    {
        public DeviceInfoView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If the grid's view is not a TableView, column fitting is skipped, but the selection is
        /// still cleared.
        /// </summary>
        private void DataControlBase_OnItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e)
        {
            var tableView = ((GridControl)sender).View as TableView;
            tableView?.BestFitColumns();

            (sender as GridControl).UnselectAll();
        }

    }
}
