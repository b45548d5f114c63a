/*
 * Groups the slope K and the offset B of one calibrated sensor and forwards each bulk operation to
 * both, K first. It is the ParentViewModel of both parameters, so their status changes and input
 * checks reach the owning row through it.
 */
namespace CalibrationCaseCommon.ViewModels.GridViewModel
{
    using DevExpress.Mvvm;
    using DevExpress.Mvvm.DataAnnotations;
    using DevExpress.Mvvm.POCO;
    using Types;


    /// <summary>ViewModel  калибровки(тока и напряжения)</summary>
    [POCOViewModel]
    public class CalibrationViewModel : ISupportParentViewModel
    {

        /// <summary>Конструктор</summary>
        public CalibrationViewModel()
        {
            // Created through ViewModelSource so the POCO proxy supplies change notification. K
            // starts at 1.0 and B at 0.0. The parent link is set right after creation because
            // parameter edits walk up through it.
            K = ViewModelSource.Create(() => new CalibrationParameterViewModel(1.0, TypeCalibrationParameter.K));
            K.ParentViewModel = this;
            B = ViewModelSource.Create(() => new CalibrationParameterViewModel(0.0, TypeCalibrationParameter.B));
            B.ParentViewModel = this;
        }

        /// <summary> Модель родитель </summary>
        public object ParentViewModel { get; set; }

        /// <summary> Коэффициент калибровки(угол наклона) </summary>
        public CalibrationParameterViewModel K { get; set; }
        
        /// <summary> Коэффициент калибровки (свободный член)</summary>
        public CalibrationParameterViewModel B { get; set; }

        /// <summary>Разрешен ли ввод значений</summary>
        public bool CanInputCalibrationValue => (ParentViewModel as GridRowViewModelBase).CalibrationStatus.CanInput;

        /// <summary>Номер регулируемого датчика</summary> 
        public int Index { get; set; }

        public void SetDefault()
        {
            K.SetDefault();
            B.SetDefault();
        }

        public void SetNull()
        {
            K.SetNull();
            B.SetNull();
        }

        /// <summary>
        /// Snapshots both coefficients together, so a later RestorePrevious returns them as a
        /// matching pair.
        /// </summary>
        public void SavePrevious()
        {
            K.SavePrevious();
            B.SavePrevious();
        }

        public void RestorePrevious()
        {
            K.RestorePrevious();
            B.RestorePrevious();
        }
        public void UpdateUI()
        {
            K.UpdateUI();
            B.UpdateUI();
        }

    }
}
