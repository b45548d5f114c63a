/*
 * A toolbar button item that adds a command and a minimum width to the common toolbar item
 * properties.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.DataAnnotations;

namespace CalibrationCaseCommon.ViewModels.ToolbarGridViewModels
{
    [POCOViewModel]
    public class ToolButtonViewModel : ToolItemViewModel
    {
        public virtual IDelegateCommand Command { get; set; }

        public int MinWidth { get; set; }
    }
}
