/*
 * Code-behind for the main view: it allows unbounded grid sizing and keeps editors from opening in
 * read-only columns.
 */
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace CalibrationCaseToolMx210.Views
{
  public partial class MainView : UserControl
  {
    public MainView()
    {
      DataControlBase.AllowInfiniteGridSize = true;
      InitializeComponent();
    }

    private void View_OnShowingEditor(object sender, ShowingEditorEventArgs e)
    {
      if (e.Column.ReadOnly)
      {
        // Cancelling keeps the cell from entering edit mode.
        e.Cancel = true;
      }
    }
  }
}
