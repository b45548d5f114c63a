/*
 * Holds the bindable state of a grid button, with virtual properties so that DevExpress POCO
 * creation can add change notification for its bindings.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;

namespace CalibrationCaseCommon.ViewModels.GridViewModel
{
    [POCOViewModel]
    public class GridButtonViewModel
    {
        public virtual IDelegateCommand Command { get; set; }

        public virtual string Tooltip { get; set; }

        public virtual System.Windows.Media.ImageSource ImageSource { get; set; }

        public virtual bool Visible { get; set; }

        public virtual string Title { get; set; }
    }
}
