/*
 * Settings for one calibration grid column: its bound field, header, width, editability and cell
 * merging. The virtual properties raise change notifications through the POCO proxy.
 */
using DevExpress.Mvvm.DataAnnotations;

namespace CalibrationCaseToolMx210.ViewModels.Additional.CalibrationGrid
{
    [POCOViewModel]
    public class CGridColumnViewModel
    {
        public virtual bool IsVisible { get; set; }

        public string FieldBinding { get; set; }
        
        public string Header { get; set; }

        public virtual int Width { get; set; }

        public virtual bool ReadOnly { get; set; }

        public SettingsType Settings { get; set; }

        public bool MergingCell { get; set; }
    }
}
