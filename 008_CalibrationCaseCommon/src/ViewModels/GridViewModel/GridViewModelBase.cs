/*
 * Base for the calibration table. It holds the column and row collections, the current row, and
 * three table-wide commands that act on rows by their calibration status. Writing and resetting
 * touch only rows whose status reports CanWrite, then call a subclass hook and clear the
 * selection. Fetching coefficients walks the Empty rows one by one, selecting each before starting
 * automatic fixation of its first check point. Subclasses react to selection changes and to bulk
 * write or reset through the virtual hooks.
 */
namespace CalibrationCaseCommon.ViewModels.GridViewModel
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using DevExpress.Mvvm;
    using DevExpress.Mvvm.DataAnnotations;
    using DevExpress.Mvvm.Native;
    using DevExpress.Mvvm.POCO;

    /// <summary> ViewModel базовой таблицы</summary>
    [POCOViewModel]
    public abstract class GridViewModelBase
    {

        private GridRowViewModelBase _currentRow;

        #region Команды
        public IDelegateCommand WriteCoefficientCommand { get; }

        public IDelegateCommand ResetStatusCoefficientCommand { get; }

        public IDelegateCommand GetCoefficientCommand { get; }

        #endregion

        /// <summary>
        /// Колекция описывающая таблицу
        /// </summary>
        public ObservableCollection<GridColumnViewModel> Columns { get; } = new ObservableCollection<GridColumnViewModel>();

        /// <summary>
        /// Колекция описывающая таблицу
        /// </summary>
        public ObservableCollection<GridRowViewModelBase> Rows { get; } = new ObservableCollection<GridRowViewModelBase>();

        #region Constructor

        /// <summary>Конструктор</summary>
        protected GridViewModelBase()
        {
            // Write and reset are enabled while any row can be written; fetching is enabled while
            // any row is still Empty.
            WriteCoefficientCommand = new AsyncCommand(WriteCoefficient, () => Rows.Any(r=>r.CalibrationStatus.CanWrite), false, true);
            ResetStatusCoefficientCommand = new DelegateCommand(ResetStatusCoefficient,() => Rows.Any(r=>r.CalibrationStatus.CanWrite), true);
            GetCoefficientCommand = new AsyncCommand(GetCoefficient,()=> Rows.Any(r=>r.CalibrationStatus.Status == CalibrationStatus.Empty), false, true);
        }

        private async Task WriteCoefficient()
        {
            // Rows are written one at a time in collection order, and the returned success flag is
            // not examined here.
            foreach (var rec in Rows)
            {
                if (rec.CalibrationStatus.CanWrite)
                    await rec.WriteCoefficients();
            }
            OnCalibrationWrite();
            // Clearing the selection runs the before and after selection hooks with the old row
            // and null.
            CurrentRow = null;
        }

        public virtual bool IsGetCoefficientVisible { get; set; }

        private async Task GetCoefficient()
        {

            foreach (var rec in Rows)
            {
                if (rec.CalibrationStatus.Status != CalibrationStatus.Empty)
                    continue;
                // Selecting the row first fires the selection hooks, so subclass code sees this
                // row as current during its fixation.
                CurrentRow = rec;
                // Only GridRowViewModel rows have check points. Other row types, and rows without
                // check points, are skipped, although they were still selected.
                var checkPoint = (rec as GridRowViewModel)?.CheckPoints.FirstOrDefault();
                if (checkPoint == null)
                    continue;
                await checkPoint.AutoPointFixedExecute();
            }
            
        }
        #endregion

        private void ResetStatusCoefficient()
        {
            Rows.ForEach(rec =>
            {
                // CalibrationResetExecute applies its own status filter too, so a writable row
                // whose status is not Calculated, Error or Written is left as is.
                if (rec.CalibrationStatus.CanWrite)
                    rec.CalibrationResetExecute();
            });
            OnAllCalibrationReset();
            CurrentRow = null;
        }

        /// <summary> Текущая выбранная строка таблицы </summary>
        public GridRowViewModelBase CurrentRow
        {
            get => _currentRow;    
            set
            {
                // Assigning the same instance runs no hooks and raises no notification.
                if (_currentRow == value) return;
                // The Before hook gets the outgoing row and the After hook the incoming one; only
                // then is the change announced.
                BeforeCurrentRowChanged(_currentRow);
                _currentRow = value;
                AfterCurrentRowChanged(_currentRow);
                this.RaisePropertyChanged(e=>e.CurrentRow);
            }
        }

        protected virtual void BeforeCurrentRowChanged(GridRowViewModelBase value)
        {
        }

        protected virtual void AfterCurrentRowChanged(GridRowViewModelBase value)
        {
        }

        protected virtual void OnAllCalibrationReset()
        {
        }

        protected virtual void OnCalibrationWrite()
        {
        }

    }

}
