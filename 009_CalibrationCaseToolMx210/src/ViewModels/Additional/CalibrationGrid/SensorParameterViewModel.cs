/*
 * A selectable sensor option. The sensor cell matches its Id against SelectedId and copies its
 * Unit into the value masks.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;

namespace CalibrationCaseToolMx210.ViewModels.Additional.CalibrationGrid
{
    [POCOViewModel]
    public class SensorParameterViewModel : ISupportParentViewModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Unit { get; set; }

        public string OrigUnit { get; set; }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public object ParentViewModel { get; set; }
    }
}
