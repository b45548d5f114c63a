/*
 * Data for a grid cell that shows a direction by id, name and number, linked to its owning view
 * model.
 */
using DevExpress.Mvvm;

namespace CalibrationCaseToolMx210.ViewModels.Additional.CalibrationGrid
{
    public class CGridDirectionCellViewModel : ISupportParentViewModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public int Number { get; set; }

        public object ParentViewModel { get; set; }
    }
}
