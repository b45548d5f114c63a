/*
 * Code-behind for the main view, which blocks editing of cells in read-only grid columns.
 */
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace CalibrationCaseCommon.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView
    {
        public MainView()
        {
            InitializeComponent();
        }

        private void View_OnShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            // Cancelling stops the editor from opening at all.
            if (e.Column.ReadOnly)
                e.Cancel = true;
        }
    }
}
