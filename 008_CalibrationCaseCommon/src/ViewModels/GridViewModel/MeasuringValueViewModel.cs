/*
 * Holds the measured value entered for a grid row and whether it may be edited; ParentViewModel
 * must be a GridRowViewModel.
 */
namespace CalibrationCaseCommon.ViewModels.GridViewModel
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using DevExpress.Mvvm;
    using DevExpress.Mvvm.DataAnnotations;
    using DevExpress.Mvvm.POCO;

    /// <summary> Модель представления измеряемого значения </summary>
    [POCOViewModel]
    public class MeasuringValueViewModel : ISupportParentViewModel
    {
        /// <summary> Конструктор</summary>
        public MeasuringValueViewModel()
        {
            MeasuringValue = null;
        }

        /// <summary> Модель родитель </summary>
        public object ParentViewModel { get; set; }

        /// <summary> Измеряемое значение</summary>
        public virtual Nullable<double> MeasuringValue { get; set; }

        /// <summary>
        /// Called by the POCO proxy whenever MeasuringValue changes, to refresh the input flag.
        /// </summary>
        protected void OnMeasuringValueChanged()
        {
            UpdateUI();
        }

        /// <summary>
        /// Editable only when at least one check point allows input and the row status allows
        /// input. A row with no check points is not editable.
        /// </summary>
        public bool CanInputMeasuringValue => ((GridRowViewModel)ParentViewModel).CheckPoints.Any(chk => chk.CanInput) && ((GridRowViewModel)ParentViewModel).CalibrationStatus.CanInput;

        public void UpdateUI()
        {
            this.RaisePropertyChanged(e => e.CanInputMeasuringValue);
        }
    }
}
