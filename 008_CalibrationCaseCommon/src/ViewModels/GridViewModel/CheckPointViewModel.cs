/*
 * One check point in a calibration grid row turns a run of readings into a fixed device value. The
 * Fixed button's command puts the point in a busy state, and FillStatistics then takes readings
 * only while busy. Once enough readings arrive, it checks their spread against a deviation limit
 * and either marks the point fixed or raises FixedError. For Output that means RollingAverageCount
 * readings; for any other direction it means one. AutoPointFixedExecute retries the same command
 * and waits on a TaskCompletionSource that FillStatistics completes. ParentViewModel is cast to
 * GridRowViewModel throughout, so it must be one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalibrationCaseCommon.Interface;
using CalibrationCaseCommon.Properties;
using CalibrationCaseCommon.ViewModels;
using Calibration.Configuration.TreeNodes;
using Jalmenex.Common.Tools.Logging;
using CalibrationUtilityTool.CommonResources.Extensions;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace CalibrationCaseCommon.ViewModels.GridViewModel
{
    [POCOViewModel]
    public class CheckPointViewModel : ISupportParentViewModel
    {
        #region Fieldss & Properties

        /// <summary>
        /// The deviation limit in percent, read from settings; a separate setting is used when the
        /// parameter name is "TCJ".
        /// </summary>
        private readonly double _signalDeviationPercent;
        private ICalibrationCaseUi _uiIteraction;
        /// <summary>
        /// Holds the readings gathered during one fix; it is emptied each time IsBusy turns true.
        /// </summary>
        private readonly List<double> _rollingAverage;
        /// <summary>
        /// Output averages several readings in FillStatistics; any other direction takes a single
        /// reading.
        /// </summary>
        private readonly TypeDirectionIO _direction;
        public object ParentViewModel { get; set; }

        public int Index { get; }

        public string Unit { get; set; }

        public virtual bool Fixed { get; set; }

        /// <summary>
        /// DevExpress POCO calls this when the virtual Fixed changes, so exactly one of the Fixed
        /// and Reset buttons is shown.
        /// </summary>
        protected void OnFixedChanged()
        {
            PointFixed.Visible = !Fixed;
            PointResetFixed.Visible = Fixed;
        }

        public event EventHandler FixedChanged;

        /// <summary>
        /// This is raised only where the code itself sets Fixed (the reset command and a successful
        /// FillStatistics), not on every property change.
        /// </summary>
        private void OnFixedChangedCustom()
        {
            FixedChanged?.Invoke(this, new EventArgs());
        }

        public event EventHandler<FixedErrorEventArgs> FixedError;

        private void OnFixedError(FixedErrorEventArgs error)
        {
            FixedError?.Invoke(this, error);
        }

        public virtual bool IsBusy { get; set; }

        /// <summary>
        /// Turning busy on starts a fix from an empty list. Turning it off clears the wait cursor
        /// set by PointFixedExecute, through the dispatcher because cursor changes belong on the UI
        /// thread.
        /// </summary>
        protected void OnIsBusyChanged()
        {
            if (IsBusy)
            {
                _rollingAverage.Clear();
            }
            else
            {
                var dispetcher = _uiIteraction.DispatcherService;
// ReSharper disable once PossibleNullReferenceException
                if (dispetcher != null)
                    dispetcher.BeginInvoke(() =>
                    {
                        System.Windows.Input.Mouse.OverrideCursor = null;
                        System.Windows.Input.Mouse.UpdateCursor();
                    });
            }
        }

        public double? DeviceValue { get; protected set; }

        public double? MeasuringValue { get; set; }

        public void ResetValue()
        {
            DeviceValue = null;
        }

        public virtual double? CheckPointValue { get; set; }

        public virtual double? InstructionValue { get; set; }

        public GridButtonViewModel PointFixed { get; set; }

        public GridButtonViewModel PointResetFixed { get; set; }

        public bool CanInput
        {
            get { return !Fixed && !IsBusy; }
        }

        #endregion

        public Predicate<CheckPointViewModel> CustomCanPointFixed { get; set; }

        #region Fixed

        /// <summary>
        /// The point can be fixed only if every one of these holds: the row is selected, the row
        /// accepts the measuring state, the custom predicate passes (true when unset), the row has
        /// a signal, the point is neither fixed nor busy, and the row status allows input.
        /// </summary>
        private bool CanPointFixedExecute()
        {
            var customCanPointFixed = CustomCanPointFixed?.Invoke(this) ?? true;
            return ((GridRowViewModelBase)ParentViewModel).IsSelected && ((GridRowViewModel)ParentViewModel).IsMeasuringValid(MeasuringValue.HasValue) && customCanPointFixed && 
                (((GridRowViewModel)ParentViewModel).Signal.Signal.HasValue && CanInput) &&
                ((GridRowViewModelBase)ParentViewModel).CalibrationStatus.CanInput;
        }

        public CheckPointViewModel(ICalibrationCaseUi uiInteraction, string calibParamName, int index, TypeDirectionIO direction)
        {
            _rollingAverage = new List<double>(5);
            _direction = direction;
            Index = index;
            _signalDeviationPercent = Settings.Default.SignalDeviationPercent;
            if (calibParamName == "TCJ")
            {
                _signalDeviationPercent = Settings.Default.SignalDeviationPercentTcj;
            }
            MeasuringValue = null;

            _uiIteraction = uiInteraction;
            // The Fixed command is also disabled while AutoPointFixedExecute runs, so a manual
            // click cannot start a second fix alongside it.
            var pointFixedCommand = new AsyncCommand(PointFixedExecute, () => CanPointFixedExecute() && !AutoPointFixedProcessing, false, true);
            // Reset clears Fixed but leaves DeviceValue as it is. It then refreshes the row's
            // measuring display and asks commands to re-check CanExecute.
            var pointResetFixedCommand = new DelegateCommand(
                () =>
                {
                    Fixed = false;
                    OnFixedChangedCustom();
                    ((GridRowViewModel)ParentViewModel).MeasuringValue.UpdateUI();
                    UiExtension.RaiseInvalidateRequerySuggested();
                },
                () => ((GridRowViewModelBase)ParentViewModel).IsSelected && Fixed && !IsBusy && !AutoPointFixedProcessing, true);
            // The Fixed button starts visible and the Reset button hidden; OnFixedChanged swaps
            // them afterwards.
            PointFixed = ViewModelSource.Create(() => (new GridButtonViewModel
            {
                Title = string.Format(Resources.CalibrationGridCheckpointBtnFixed_Txt, (Index + 1)),
                Visible = true,
                Command = pointFixedCommand,
                Tooltip = Resources.CalibrationGridColumnFixed_Txt
            }));
            PointResetFixed = ViewModelSource.Create(() => new GridButtonViewModel
            {
                Title = string.Format(Resources.CalibrationGridCheckpointBtnUnfixed_Txt, Index),
                Visible = false,
                Command = pointResetFixedCommand,
                Tooltip = Resources.CalibrationGridColumnUnfixed_Txt
            });
        }

        private bool AutoPointFixedProcessing { get; set; }
        /// <summary>
        /// This polls up to 20 times, 200 ms apart (about 4 s), until the fix can run. If the fix
        /// leaves the point busy, it waits for FillStatistics to report success or failure. It
        /// returns false if it times out, if the point never becomes fixable, or if the point was
        /// not busy after executing.
        /// </summary>
        public async Task<bool> AutoPointFixedExecute()
        {
            AutoPointFixedProcessing = true;
            for (int i = 0; i < 20; i++)
            {
                if (CanPointFixedExecute())
                {
                    var ret = false;
                    await PointFixedExecute();
                    if (IsBusy)
                    {
                        _isFixedCompleated = new TaskCompletionSource<bool>();
                        var tsk = _isFixedCompleated.Task;
                        // The timeout is 1.5 s per expected reading; with RollingAverageCount 5
                        // that is 7500 ms.
                        if (await Task.WhenAny(new[] { tsk, Task.Delay((int)(1000 * Settings.Default.RollingAverageCount * 1.5)) }) == tsk)
                        {
                            ret = tsk.Result;
                        }
                    }
                    AutoPointFixedProcessing = false;
                    return ret;
                }
                await Task.Delay(200);
            }
            AutoPointFixedProcessing = false;
            return false;
        }
        private async Task PointFixedExecute()
        {
            var dispetcher = _uiIteraction.DispatcherService;
// ReSharper disable once PossibleNullReferenceException
            if (dispetcher != null)
                dispetcher.BeginInvoke(() =>
                {
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    System.Windows.Input.Mouse.UpdateCursor();
                });
            // Default coefficients are loaded only before the first fix of a row whose status is
            // still Empty.
            if (((GridRowViewModel) ParentViewModel).CheckPoints.All(p => !p.Fixed) && ((GridRowViewModel)ParentViewModel).CalibrationStatus.Status == CalibrationStatus.Empty)
            {
                await ((GridRowViewModel)ParentViewModel).SetDefCoefficient();
            }
            // Setting busy last clears the reading list and opens FillStatistics to new readings.
            IsBusy = true;

            if (((GridRowViewModel) ParentViewModel).MeasuringValue.MeasuringValue.HasValue)
            {
                MeasuringValue = ((GridRowViewModel) ParentViewModel).MeasuringValue.MeasuringValue;
            }
        }
        private TaskCompletionSource<bool> _isFixedCompleated { get; set; }
        /// <summary>
        /// Readings are ignored unless busy. A null reading ends the fix with a NoSignal error.
        /// </summary>
        public void FillStatistics(double? value)
        {
            if (!IsBusy)
                return;
            if (value != null)
            {
                _rollingAverage.Add(value.Value);

                if (_direction == TypeDirectionIO.Output)
                {
                    // While fewer than RollingAverageCount readings have arrived, the point stays
                    // busy and this falls through to the final return to wait for more.
                    if (_rollingAverage.Count >= Settings.Default.RollingAverageCount)
                    {
                        IsBusy = false;
                        JalmenexLogging.LogTraceMessage(GetType(), nameof(FillStatistics), string.Join(",", _rollingAverage.Select(d => $"[{d}]")), string.Format(Resources.LogTakeRollingAverageValueCheckPoint, Index), "");
                        // The deviation is |max*100/min - 100|. For example, readings 10.0 and
                        // 10.3 give 3%, which fails a 2% limit.
                        if ((Math.Abs(_rollingAverage.Max() * 100.0 / _rollingAverage.Min() - 100.0)) > _signalDeviationPercent)
                        {
                            // On failure busy is already off, so the point stays unfixed and the
                            // waiting AutoPointFixedExecute gets false.
                            OnFixedError(new UnstableFixedErrorEventArgs(TypeFixedError.SignalUnstable, _signalDeviationPercent));
                            UiExtension.RaiseInvalidateRequerySuggested();
                            _isFixedCompleated?.TrySetResult(false);
                            return;
                        }
                        Fixed = true;
                        // DeviceValue is the mean; for example, readings 10, 11 and 12 give 11.
                        DeviceValue = _rollingAverage.Average();
                        OnFixedChangedCustom();
                        JalmenexLogging.LogTraceMessage(GetType(), nameof(FillStatistics), DeviceValue.ToString(), string.Format(Resources.LogTakeAverageValueCheckPoint, Index), "");
                        _isFixedCompleated?.TrySetResult(true);
                        return;
                    }
                }
                else
                {
                    // The list was emptied when busy began, and this branch ends busy after its
                    // first reading, so Max and Min are the same value here.
                    IsBusy = false;
                    JalmenexLogging.LogTraceMessage(GetType(), nameof(FillStatistics), string.Join(",", _rollingAverage.Select(d=>$"[{d}]")), string.Format(Resources.LogTakeValueCheckPoint, Index), "");
                    if ((Math.Abs(_rollingAverage.Max() * 100.0 / _rollingAverage.Min() - 100.0)) > _signalDeviationPercent)
                    {
                        OnFixedError(new UnstableFixedErrorEventArgs(TypeFixedError.SignalUnstable, _signalDeviationPercent));
                        UiExtension.RaiseInvalidateRequerySuggested();
                        _isFixedCompleated?.TrySetResult(false);
                        return;
                    }
                    Fixed = true;
                    // With one reading, First is that reading.
                    DeviceValue = _rollingAverage.First();
                    OnFixedChangedCustom();
                    JalmenexLogging.LogTraceMessage(GetType(), nameof(FillStatistics), DeviceValue.ToString(), string.Format(Resources.LogTakeValueCheckPoint, Index), "");
                    ((GridRowViewModel)ParentViewModel).MeasuringValue.UpdateUI();
                    UiExtension.RaiseInvalidateRequerySuggested();
                    _isFixedCompleated?.TrySetResult(true);
                    return;
                }
                // This is reached only by Output with too few readings so far.
                return;
            }
            // The null-reading path ends busy and completes the wait with false.
            IsBusy = false;
            OnFixedError(new FixedErrorEventArgs(TypeFixedError.NoSignal));
            ((GridRowViewModel)ParentViewModel).MeasuringValue.UpdateUI();
            UiExtension.RaiseInvalidateRequerySuggested();
            _isFixedCompleated?.TrySetResult(false);
        }
        #endregion
    }
}
