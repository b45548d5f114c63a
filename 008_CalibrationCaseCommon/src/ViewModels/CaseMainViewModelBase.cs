/*
 * Abstract base for case main view models that adds to MainViewModelBase a case logger, set by the
 * constructor and used by derived classes.
 */
using CalibrationCaseCommon.Interface;
using CalibrationUtilityTool.CommonResources.ViewModel;
using DevExpress.Mvvm.DataAnnotations;

namespace CalibrationCaseCommon.ViewModels
{
    [POCOViewModel]
    public abstract class CaseMainViewModelBase : MainViewModelBase
    {
        protected ICaseLogger Logger { get; set; }

        protected CaseMainViewModelBase(ICaseLogger logger)
        {
            Logger = logger;
        }
    }
}
