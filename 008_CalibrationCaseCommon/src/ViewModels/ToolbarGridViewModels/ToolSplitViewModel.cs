/*
 * A toolbar separator item whose width sets the gap between groups.
 */
using DevExpress.Mvvm.DataAnnotations;

namespace CalibrationCaseCommon.ViewModels.ToolbarGridViewModels
{
    [POCOViewModel]
    public class ToolSplitViewModel : ToolItemViewModel
    {
        public int Width { get; set; }
    }
}
