/*
 * Abstract main view model of a calibration case. It builds a toolbar of calibration
 * characteristics from the configuration, shows the grid of the selected characteristic, writes
 * instruction and log messages, and polls the device for the current row in the background.
 * Selecting a toolbar item raises SelectChanged, which replaces CalibrationGrid; the setter
 * restores the preset of the old grid's current row and applies the preset of the new one.
 * OnLoaded hands the view services to the grid builder and then selects the first characteristic.
 * PollingStart and PollingStop share a task and a cancellation source kept in fields, and Dispose
 * calls PollingStop.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using CalibrationCaseCommon.Builders;
using CalibrationCaseCommon.Factories;
using CalibrationCaseCommon.Interface;
using CalibrationCaseCommon.Logging;
using CalibrationCaseCommon.Properties;
using CalibrationCaseCommon.ViewModels.GridViewModel;
using CalibrationCaseCommon.ViewModels.LoggingViewModels;
using CalibrationCaseCommon.ViewModels.ToolbarGridViewModels;
using Jalmenex.Common.Tools.Logging;
using Calibration.Configuration;
using Calibration.Configuration.TreeNodes;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace CalibrationCaseCommon.ViewModels
{
    /// <summary>
    /// Derived classes set PluginName and supply the instruction text shown when a grid is
    /// selected.
    /// </summary>
    [POCOViewModel]
    public abstract class CalibrationMainViewModelBase : CaseMainViewModelBase, ICalibrationMainViewModel
    {
        #region Fields

        private GridViewModel.GridViewModel _calibrationGrid;
        /// <summary>
        /// These two fields are null while no polling has been started, and PollingStop resets both
        /// to null together.
        /// </summary>
        private Task _pollingTask;
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// This is the same factory the toolbar uses to build grids; OnLoaded passes the UI
        /// services to its UiInteraction.
        /// </summary>
        private readonly IGridBuilderFactory _fGridBuilder;

        #endregion

        #region Public Properties

        public IDialogService DialogService
        {
            // The service is looked up by key on every access.
            get { return ServiceContainer.GetService<IDialogService>("SchemeDialogService"); }
        }

        public string PluginName { get; protected set; }

        public GridViewModel.GridViewModel CalibrationGrid
        {
            get { return _calibrationGrid; }
            set
            {
                // The check uses reference comparison, so assigning the grid that is already shown
                // leaves its current row and preset untouched.
                if (!ReferenceEquals(_calibrationGrid, value))
                {
                    (_calibrationGrid?.CurrentRow as GridRowViewModel)?.RestorePreset();

                    if (_calibrationGrid != null)
                    {
                        // The previous grid is left with no current row after its preset has been
                        // restored.
                        _calibrationGrid.CurrentRow = null;
                    }

                    _calibrationGrid = value;

                    (_calibrationGrid?.CurrentRow as GridRowViewModel)?.SetPreset();

                    this.RaisePropertyChanged(e => e.CalibrationGrid);
                }
            }
        }

        /// <summary>
        /// This is null when no grid is selected or the grid has no scheme; both the scheme
        /// button's CanExecute and ShowScheme test it.
        /// </summary>
        public ImageSource ImageScheme => CalibrationGrid?.Scheme;

        protected ConfigurationCase Config { get; set; }

        public CaseLoggingViewModel CaseLogging { get; }

        public ToolbarGridViewModel GridToolBar { get; }

        #endregion

        #region Constructor

        protected CalibrationMainViewModelBase(ConfigurationCase config, ICaseLogger logger, IGridBuilderFactory fGridBuilder) : base(logger)
        {
            Config = config;
            
            CaseLogging = ViewModelSource.Create(() => new CaseLoggingViewModel(Logger));
            // Setting this through the POCO proxy calls OnIsCheckInstructionChanged, so the
            // instruction journal is the first one shown.
            CaseLogging.IsCheckInstruction = true;

            _fGridBuilder = fGridBuilder;

            // The toolbar builds one grid per characteristic in its own constructor, and its
            // SelectChanged event drives CalibrationGrid.
            GridToolBar = ViewModelSource.Create(() => new ToolbarGridViewModel(config, fGridBuilder));
            GridToolBar.SelectChanged += GridToolsSelectChanged;

            var bandButton = ViewModelSource.Create(() => new ToolButtonViewModel());
            // The scheme button goes in at index 0, ahead of the generated items, and is enabled
            // only while the current grid has a scheme image.
            bandButton.Command = new DelegateCommand(ShowScheme, () => ImageScheme != null);
            bandButton.Tooltip = Resources.Scheme_Txt + " \n" + Resources.Scheme_Tooltip;
            bandButton.Title = Resources.Scheme_Txt;
            GridToolBar.BandItems.Insert(0, bandButton);
        }

        #endregion

        #region Protected Methods

        protected override void OnLoaded()
        {
            // The notification, message box and dispatcher services are passed to the grid
            // builder's UI interaction before any grid is selected.
            _fGridBuilder.UiInteraction.InitServuceUi(NotificationService, MessageBoxService, DispatcherService);

            // Добавляем сообщение в лог
            Logger.PushMessage(string.Format(Resources.LogPluginLoadMessage, PluginName), TypeCaseLog.Log, TypeCaseLogMessage.Trace);

            // Выбираем первую таблицу по умолчанию
            var firstCalState = GridToolBar.Items.FirstOrDefault();
            // If the configuration yields no characteristics, nothing is selected and
            // CalibrationGrid stays null.
            if (firstCalState == null)
            {
                return;
            }

            // Executing the command sets IsChecked, which raises CheckChanged and then the
            // toolbar's SelectChanged, and ends in GridToolsSelectChanged.
            firstCalState.Command.Execute(null);
        }

        protected abstract string InstructionGridSelectedMessage(string parameter, TypeDirectionIO direction);

        #endregion

        #region ICalibrationMainViewModel implementation

        private void GridToolsSelectChanged(object sender, EventArgs e)
        {
            // Senders of any other type are ignored.
            var tool = sender as ToolCalibrationCheckedViewModel;

            if (tool != null)
            {
                JalmenexLogging.LogTraceMessage(GetType(), nameof(GridToolsSelectChanged), 
                    $"{tool.CalibrationCase},{tool.Direction},{tool.CalibrationParameterType}",
                    Resources.LogCalibrationCharacteristicChanged, "");

                // Устанавливаем новый грид для просмотра
                CalibrationGrid = tool.CalibrationGrid;

                // The message joins the derived class's text and the grid's start text with ". ",
                // for example "A" and "B" give "A. B".
                var message = InstructionGridSelectedMessage(tool.CalibrationParameterType, tool.Direction) + ". " +
                              CalibrationGrid.BeginCalibrationInstructionText;

                Logger.PushMessage(message, TypeCaseLog.Instruction, TypeCaseLogMessage.Trace);
            }
        }

        private void ShowScheme()
        {
            if (ImageScheme == null)
            {
                return;
            }

            // The dialog is shown with no buttons and uses this view model as its content.
            DialogService.ShowDialog(new UICommand[0], Resources.Scheme_Caption, this);
        }

        public virtual void Dispose()
        {
            PollingStop();
        }

        #endregion

        #region IPollingCalibrate implementation

        /// <summary>
        /// DevicePolling starts on the thread pool and is not awaited; the returned task is already
        /// complete.
        /// </summary>
        public Task PollingStart()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _pollingTask = Task.Run(() => DevicePolling(_cancellationTokenSource.Token), _cancellationTokenSource.Token);

            (CalibrationGrid?.CurrentRow as GridRowViewModel)?.SetPreset();

            return Task.FromResult(true);
        }

        public void PollingStop()
        {
            (CalibrationGrid?.CurrentRow as GridRowViewModel)?.RestorePreset();
            // The current row's preset is restored first, then the loop is cancelled and the
            // method waits for it.
            _cancellationTokenSource?.Cancel();
            if (_pollingTask != null)
            {
                try
                {
                    // This blocks the caller for at most 1500 ms; a task that ended cancelled or
                    // faulted makes Wait throw AggregateException.
                    _pollingTask.Wait(1500);
                }
                catch (AggregateException)
                {
                    // Returning from the catch still runs the finally block, so the fields are
                    // cleared in both paths.
                    return;
                }
                finally
                {
                    // Закрываем задачу
                    if (_pollingTask != null)
                    {
                        // Task.Dispose is allowed only on a completed task, so it is called only
                        // for a cancelled or faulted one; a task still running after the timeout
                        // is simply released.
                        if (_pollingTask.IsCanceled || _pollingTask.IsFaulted)
                        {
                            _pollingTask?.Dispose();
                        }
                    }

                    _cancellationTokenSource?.Dispose();
                    // Clearing both fields lets a later PollingStart begin fresh, and a repeated
                    // PollingStop then only restores the preset.
                    _pollingTask = null;
                    _cancellationTokenSource = null;
                }
            }
        }

        private async Task DevicePolling(CancellationToken cancellationToken)
        {
            // The loop ends only through cancellation: ThrowIfCancellationRequested or the
            // cancelled Task.Delay throws, and the task finishes as Canceled.
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Comparing to false skips a suspended row as well as a missing grid or row,
                // because both of those give null.
                if ((CalibrationGrid?.CurrentRow as GridRowViewModel)?.IsSuspend == false)
                {
                    await ((GridRowViewModel) CalibrationGrid?.CurrentRow).Polling(cancellationToken);
                }

                // The one-second pause is counted after the row's polling has finished.
                await Task.Delay(1000, cancellationToken);
            }
        }

        #endregion

        /// <summary>
        /// The base class always allows closing; derived classes may override this.
        /// </summary>
        public virtual bool CheckPossibleToClose()
        {
            return true;
        }
    }
}
