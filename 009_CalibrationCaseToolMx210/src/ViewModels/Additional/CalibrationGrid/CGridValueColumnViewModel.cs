/*
 * Check point value cell of a grid row; its display mask carries the unit of the row's selected
 * sensor.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;

namespace CalibrationCaseToolMx210.ViewModels.Additional.CalibrationGrid
{
    [POCOViewModel]
    public class CGridValueColumnViewModel : ISupportParentViewModel
    {
        public CGridValueColumnViewModel()
        {
            Mask = "####0.######";
        }
        
        public int Number { get; set; }

        public virtual double Value { get; set; }

        public bool IsEmpty { get; set; }

        public virtual string Mask { get; set; }

        public void UpdateMask(string unit)
        {
            // For unit "mm" the mask becomes "####0.###### mm", which shows at least one integer
            // digit and up to six decimals.
            Mask = $"####0.###### {unit}";
        }

        public object ParentViewModel { get; set; }
    }
}
