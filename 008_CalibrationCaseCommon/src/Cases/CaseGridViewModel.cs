/*
 * The shared grid view model, marked for POCO view-model generation, unchanged.
 */
using DevExpress.Mvvm.DataAnnotations;

namespace CalibrationCaseCommon.Cases
{
    [POCOViewModel]
    public class CaseGridViewModel : ViewModels.GridViewModel.GridViewModel
    {
    }
}
