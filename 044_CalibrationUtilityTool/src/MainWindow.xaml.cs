using System.Windows;
using CalibrationCaseCommon.Views;
using CalibrationUtilityTool.CommonObject.CalibrationCases;
using CalibrationUtilityTool.ViewModels;

namespace CalibrationUtilityTool
{
    /// <summary>
    /// The case selection, the case editor of a plug-in (its result kept in the case file) and
    /// the runtime of the chosen case, polling the device while shown.
    /// </summary>
    public partial class MainWindow
    {
        private CalibrationCaseCommon.Cases.CaseCalibrationViewModel _runtime;

        public MainWindow()
        {
            InitializeComponent();
            Closed += (s, e) => _runtime?.Dispose();
        }

        private CalibratorViewModel Calibrator => (CalibratorViewModel) DataContext;

        private void Edit_OnClick(object sender, RoutedEventArgs e)
        {
            var tool = Calibrator.EditCase((ICalibrationCaseToolModule) ((FrameworkElement) sender).Tag);
            tool.SetEditing(true);
            var window = new Window {Owner = this, Content = tool.View, Title = Calibrator.Selection.CalibrationEntity.Caption};
            window.ShowDialog();
            if (tool.IsValid)
            {
                Calibrator.SaveCase(tool.GetConfiguration());
            }
        }

        private async void Calibrate_OnClick(object sender, RoutedEventArgs e)
        {
            _runtime?.Dispose();
            _runtime = Calibrator.Calibrate();
            CasePanel.Content = new MainView {DataContext = _runtime};
            _runtime.Loaded();
            await _runtime.PollingStart();
        }
    }
}
