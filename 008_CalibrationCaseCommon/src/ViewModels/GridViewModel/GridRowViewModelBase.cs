/*
 * Base for one row of the calibration grid. It owns the calibration status view model, one
 * CalibrationViewModel with sensor index 1, and the reset command that the status view model
 * receives. SetCalibrationStatus is the central step: coefficient edits and other code call it to
 * store the status and derive RowStatus from it. A change of RowStatus makes visible coefficients
 * publish ValueGui again. Subclasses supply writing to the device and reset behaviour through the
 * virtual hooks, and IsSelected needs ParentViewModel to be a GridViewModelBase.
 */
namespace CalibrationCaseCommon.ViewModels.GridViewModel
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using CalibrationUtilityTool.CommonObject;
    using DevExpress.Mvvm;
    using DevExpress.Mvvm.DataAnnotations;
    using DevExpress.Mvvm.Native;
    using DevExpress.Mvvm.POCO;
    using Extensions;
    using Interface;
    using Types;
    using CalibrationUtilityTool.CommonResources.Extensions;
    using Jalmenex.Common.Tools.Logging;
    using Properties;

    /// <summary>ViewModel базовой строки</summary>
    [POCOViewModel]
    public abstract class GridRowViewModelBase : ISupportParentViewModel
    {

        /// <summary>Конструктор</summary>
        protected GridRowViewModelBase(int number, Device device, ICalibrationCaseUi uiInteraction)
        {
            Device = device;
            UiInteraction = uiInteraction;
            Number = number;
            // Execution runs the reset and then the notification hook. The command is enabled only
            // for the selected row, and only while its status is not Empty.
            CalibrationResetCommand = new DelegateCommand(
                () =>
                {
                    CalibrationResetExecute();
                    CalibrationResetNotification();
                },()=> IsSelected && CalibrationStatus.Status != CalibrationCaseCommon.ViewModels.GridViewModel.CalibrationStatus.Empty, true);
            // Created after the command, because the status view model takes the command in its
            // constructor.
            CalibrationStatus = ViewModelSource.Create(() => new CalibrationStatusViewModel(CalibrationResetCommand));
            // Parent is set in the initializer so the coefficients can reach this row as soon as
            // they are edited.
            CalibrationParameters = new List<CalibrationViewModel> { ViewModelSource.Create(() => new CalibrationViewModel { ParentViewModel = this, Index = 1 }) };

        }

        #region Public properties

        /// <summary>
        /// Номер гальванического разряда
        /// </summary>
        public int Number { get; }

        #endregion

        /// <summary>Интерфейс взаимодействия с пользователем</summary>
        protected ICalibrationCaseUi UiInteraction { get; }

        /// <summary> Устройство разрядки </summary>
        protected Device Device { get; }

        /// <summary> Статус строки </summary>
        public virtual Statuses RowStatus { get; set; }

        /// <summary>
        /// Called by the POCO proxy when RowStatus changes. Raising ValueGui again on visible
        /// parameters makes the grid read the value and its validation error anew, so tolerance
        /// highlighting follows the new row status.
        /// </summary>
        protected void OnRowStatusChanged()
        {
            CalibrationParameters.ForEach(c =>
            {
                if (c.K.IsVisible) c.K.RaisePropertyChanged(p => p.ValueGui);
                if (c.B.IsVisible) c.B.RaisePropertyChanged(p => p.ValueGui);
            });
        }

        /// <summary>
        /// Выбрана ли данная строка
        /// </summary>
        public bool IsSelected => (ParentViewModel as GridViewModelBase).CurrentRow?.Equals(this) ?? false;

        /// <summary> Модель представления статуса калибровки</summary>
        public CalibrationStatusViewModel CalibrationStatus { get; }
        
        /// <summary> ViewModel родитель</summary>
        public object ParentViewModel { get; set; }


        #region Virtual
        /// <summary>
        /// True only when every K and B is valid. Validation applies only in Calculated status, so
        /// in any other status the row counts as in tolerance. An empty parameter list also yields
        /// true.
        /// </summary>
        protected virtual bool IsCoefficientInTolerance()
        {
            return CalibrationParameters.All(p => p.K.IsValid && p.B.IsValid);
        }

        /// <summary> Метод обновляет статусы калибровки</summary>
        /// <param name="status">внутренний статус</param>
        /// <param name="pointIndex">индекс калибровочной точки</param>
        public void SetCalibrationStatus(CalibrationStatus status, int pointIndex = 0)
        {
            // The point number is updated only for InFixation; other statuses keep the last one.
            if (status == CalibrationCaseCommon.ViewModels.GridViewModel.CalibrationStatus.InFixation)
                CalibrationStatus.PointNumber = pointIndex;
            // Status is stored before the switch because the tolerance check below reads it.
            // Parameter validation is skipped unless the status is already Calculated.
            CalibrationStatus.Status = status;

            switch (status)
            {
                case CalibrationCaseCommon.ViewModels.GridViewModel.CalibrationStatus.Empty:
                    RowStatus = Statuses.Normal;
                    break;
                case CalibrationCaseCommon.ViewModels.GridViewModel.CalibrationStatus.Calculated:
                    // For example, a K of 1.2 outside its band makes the row Unsuccess. Statuses
                    // other than Empty and Calculated leave RowStatus unchanged.
                    RowStatus = IsCoefficientInTolerance()? Statuses.Success : Statuses.Unsuccess;
                    break;
            }
        }

        /// <summary>
        /// Метод записывает  полученные коэффициенты в устройство
        /// </summary>
        public virtual async Task<bool> WriteCoefficients()
        {
            // Base rows have nothing to write and report success.
            return await Task.FromResult(true);
        }
        #endregion

        #region Параметры калибровки 

        /// <summary>Параметры калибровки</summary>
        public IList<CalibrationViewModel> CalibrationParameters { get; }

        #endregion

        #region Команда сброса  калибровки

        /// <summary> Команда сброса калибровки стенда </summary>
        public IDelegateCommand CalibrationResetCommand { get; }

        internal void CalibrationResetExecute()
        {
            // Reset applies only to rows holding results, that is Calculated, Error or Written.
            // Any other status returns without logging or calling the hook.
            if (CalibrationStatus.Status != CalibrationCaseCommon.ViewModels.GridViewModel.CalibrationStatus.Calculated &&
                CalibrationStatus.Status != CalibrationCaseCommon.ViewModels.GridViewModel.CalibrationStatus.Error &&
                CalibrationStatus.Status != CalibrationCaseCommon.ViewModels.GridViewModel.CalibrationStatus.Written)
                return;
            JalmenexLogging.LogTraceMessage(GetType(), 
                "CalibrationResetExecute", 
                string.Empty,
                Resources.LogResetCalibrationParameters,
                string.Empty);
            OnCalibrationResetExecuted();
            // Asks the UI to query command availability again, since the hook may have changed row
            // statuses.
            UiExtension.RaiseInvalidateRequerySuggested();
        }

        /// <summary>Событие выполнения сброса коэффициентов калибровки</summary>
        protected virtual void OnCalibrationResetExecuted(){}

        /// <summary>Сообщение о выполнении сброса коэффициентов калибровки</summary>
        protected virtual void CalibrationResetNotification(){}
 
        #endregion




    }
}
