using System.Linq;
using System.Threading.Tasks;
using CalibrationCaseCommon.Cases;
using CalibrationCaseCommon.Logging;
using CalibrationCaseCommon.Types;
using CalibrationCaseCommon.ViewModels.GridViewModel;
using CalibrationCaseCommon.ViewModels.ToolbarGridViewModels;
using DevExpress.Mvvm;
using Xunit;

namespace CalibrationTool.Tests
{
    public class RuntimeTests
    {
        [Fact]
        public async Task ToolbarAndOneGridPerCalibratedParameterAreBuiltFromTheCase()
        {
            using (var runtime = await Runtime.Start())
            {
                var toolbar = runtime.Calibration.GridToolBar;
                Assert.Equal(new[] {"scheme", "text", "U", "split", "text", "I"}, toolbar.BandItems.Select(i =>
                    i is ToolButtonViewModel ? "scheme" : i is ToolTextViewModel ? "text" : i is ToolSplitViewModel ? "split" : ((ToolCalibrationCheckedViewModel) i).CalibrationParameterName));
                Assert.False(toolbar.BandItems.OfType<ToolButtonViewModel>().Single().Command.CanExecute(null));
                Assert.Equal(new[] {"Вход ", "Выход "}, toolbar.BandItems.OfType<ToolTextViewModel>().Select(t => t.Title));
                var grid = toolbar.Items[0].CalibrationGrid;
                Assert.Equal(new[] {"Number", "Signal", "Measuring", "Checkpoint", "Checkpoint", "Coefficient", "Coefficient", "Status"}, grid.Columns.Select(c => c.Settings.ToString()));
                var row = (CaseGridRowViewModel) grid.Rows.Single();
                Assert.Equal(new double?[] {3, 11}, row.CheckPoints.Select(c => c.CheckPointValue));
                Assert.Equal("3 V; 11 V", grid.BeginCalibrationInstructionText);

                runtime.Calibration.Loaded();
                Assert.Same(grid, runtime.Calibration.CalibrationGrid);
                Assert.True(toolbar.Items[0].IsChecked);
            }
        }

        [Fact]
        public async Task TwoPointsFixedAgainstTheDeviceSignalGiveKAndB()
        {
            using (var runtime = await Runtime.Start())
            {
                var calibration = runtime.Calibration;
                calibration.Loaded();
                var grid = calibration.CalibrationGrid;
                var row = (CaseGridRowViewModel) grid.Rows.Single();
                grid.CurrentRow = row;
                await calibration.PollingStart();
                await Runtime.Until(() => row.Signal.Signal == 2);

                row.MeasuringValue.MeasuringValue = 3;
                Assert.True(row.CheckPoints[0].PointFixed.Command.CanExecute(null));
                await ((AsyncCommand) row.CheckPoints[0].PointFixed.Command).ExecuteAsync();
                await Runtime.Until(() => row.CheckPoints[0].Fixed);
                Assert.Equal(2, row.CheckPoints[0].DeviceValue);
                Assert.Equal(CalibrationStatus.InFixation, row.CalibrationStatus.Status);
                Assert.Equal(new[] {1.0, 0.0}, new[] {await runtime.Read(200), await runtime.Read(300)});

                await runtime.Write(100, 10);
                await Runtime.Until(() => row.Signal.Signal == 10);
                row.MeasuringValue.MeasuringValue = 11.4;
                await ((AsyncCommand) row.CheckPoints[1].PointFixed.Command).ExecuteAsync();
                await Runtime.Until(() => row.CalibrationStatus.Status == CalibrationStatus.Calculated);

                Assert.Equal(new[] {2.0, 10.0}, row.CheckPoints.Select(c => c.DeviceValue.Value));
                Assert.Equal(1.05, row.CalibrationParameters[0].K.Value.Value, 6);
                Assert.Equal(0.9, row.CalibrationParameters[0].B.Value.Value, 6);
                Assert.Equal(Statuses.Success, row.RowStatus);
            }
        }
    }
}
