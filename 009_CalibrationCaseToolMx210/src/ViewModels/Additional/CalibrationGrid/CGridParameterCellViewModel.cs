/*
 * Data for a grid cell that shows a parameter by id, name and type, linked to its owning view
 * model.
 */
using DevExpress.Mvvm;

namespace CalibrationCaseToolMx210.ViewModels.Additional.CalibrationGrid
{
    public class CGridParameterCellViewModel : ISupportParentViewModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public object ParentViewModel { get; set; }
    }
}
