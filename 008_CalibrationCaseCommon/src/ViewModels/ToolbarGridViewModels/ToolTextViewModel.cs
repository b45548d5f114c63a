/*
 * A toolbar label item that uses only the shared title and state.
 */
using DevExpress.Mvvm.DataAnnotations;

namespace CalibrationCaseCommon.ViewModels.ToolbarGridViewModels
{
    [POCOViewModel]
    public class ToolTextViewModel : ToolItemViewModel
    {
    }
}
