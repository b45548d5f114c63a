/*
 * Code-behind for grid templates. It hides calibration grid rows whose row view model is not
 * visible, and makes each loaded grid reload its data when the calibration view model raises
 * GridRefresh.
 */
using System.Windows;
using System.Windows.Controls;
using CalibrationCaseToolMx210.ViewModels;
using CalibrationCaseToolMx210.ViewModels.Additional.CalibrationGrid;
using DevExpress.Xpf.Grid;

namespace CalibrationCaseToolMx210.ResourceDictionary
{
    /// <summary>
    /// Interaction logic for FramesDictionary.xaml
    /// </summary>
    public partial class FramesDictionary : System.Windows.ResourceDictionary
    {
        private void GridControl_OnCustomRowFilter(object sender, RowFilterEventArgs e)
        {
            var gc = sender as GridControl;

            var c = ((gc)?.GetRowByListIndex(e.ListSourceRowIndex) as CGridRowViewModel);

            // Rows that are not CGridRowViewModel instances, or a missing grid, stay visible.
            e.Visible = c?.IsVisible ?? true;

            // Only hidden rows are marked handled, so the grid applies its usual filtering to
            // visible ones.
            e.Handled = !e.Visible;
        }

        private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
        {
            var gc = sender as GridControl;
            (gc.DataContext as CalibrationViewModel).GridRefresh+= (o, arg) => gc.RefreshData();
        }
    }
}
