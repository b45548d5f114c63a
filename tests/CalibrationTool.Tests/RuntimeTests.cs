/*
 * Drives the case runtime built by Runtime.Start over the bench device, with a fresh runtime in
 * each test, and checks both what the user sees and what reaches the device. It covers the toolbar
 * and grid built from the case, the two-point calculation of K and B, the coefficient commands,
 * the preset written while a row is selected, and the journals. Register values are read back
 * through Runtime.Read, so assertions on registers 200, 300 and 400 check the device, not the view
 * model. Each test disposes the runtime, which stops polling and closes the bench.
 */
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
                // The scheme button is shown but cannot run for this case.
                Assert.False(toolbar.BandItems.OfType<ToolButtonViewModel>().Single().Command.CanExecute(null));
                Assert.Equal(new[] {"Вход ", "Выход "}, toolbar.BandItems.OfType<ToolTextViewModel>().Select(t => t.Title));
                var grid = toolbar.Items[0].CalibrationGrid;
                // The two checkpoint columns match the case's two points, and the two coefficient
                // columns hold K and B.
                Assert.Equal(new[] {"Number", "Signal", "Measuring", "Checkpoint", "Checkpoint", "Coefficient", "Coefficient", "Status"}, grid.Columns.Select(c => c.Settings.ToString()));
                var row = (CaseGridRowViewModel) grid.Rows.Single();
                Assert.Equal(new double?[] {3, 11}, row.CheckPoints.Select(c => c.CheckPointValue));
                // The instruction joins the points set in the case editor, 3 and 11, each with the
                // V unit, separated by "; ".
                Assert.Equal("3 V; 11 V", grid.BeginCalibrationInstructionText);

                // Loaded checks the first parameter item, and that item's grid becomes the current
                // one.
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
                // The polled signal must reach the row before a point can be fixed; register 100
                // holds 2 from Start.
                await Runtime.Until(() => row.Signal.Signal == 2);

                row.MeasuringValue.MeasuringValue = 3;
                Assert.True(row.CheckPoints[0].PointFixed.Command.CanExecute(null));
                await runtime.Fix(row, 0, 2, 3);
                Assert.Equal(2, row.CheckPoints[0].DeviceValue);
                Assert.Equal(CalibrationStatus.InFixation, row.CalibrationStatus.Status);
                // While the first point is fixed, the device works with K 1 and B 0 instead of the
                // 1.2 and 0.3 it held, so the raw signal is what gets measured.
                Assert.Equal(new[] {1.0, 0.0}, new[] {await runtime.Read(200), await runtime.Read(300)});

                await runtime.Fix(row, 1, 10, 11.4);

                Assert.Equal(new[] {2.0, 10.0}, row.CheckPoints.Select(c => c.DeviceValue.Value));
                // K = (11.4 − 3) / (10 − 2) = 8.4 / 8 = 1.05, and B = 3 − 1.05 × 2 = 0.9; both are
                // compared to six decimal places.
                Assert.Equal(1.05, row.CalibrationParameters[0].K.Value.Value, 6);
                Assert.Equal(0.9, row.CalibrationParameters[0].B.Value.Value, 6);
                Assert.Equal(Statuses.Success, row.RowStatus);
            }
        }
    

        [Fact]
        public async Task ASlopeOutsideTheAllowedRangeIsCalculatedButMarkedUnsuccessful()
        {
            using (var runtime = await Runtime.Start())
            {
                // With a second reference of 12, K = (12 − 3) / 8 = 1.125, which the row still
                // calculates but marks as invalid; B = 3 − 1.125 × 2 = 0.75 stays valid.
                var row = await runtime.Calculated(12);

                var k = row.CalibrationParameters[0].K;
                Assert.Equal(1.125, k.Value.Value, 6);
                Assert.Equal(CalibrationStatus.Calculated, row.CalibrationStatus.Status);
                Assert.Equal(Statuses.Unsuccess, row.RowStatus);
                Assert.False(k.IsValid);
                Assert.True(row.CalibrationParameters[0].B.IsValid);
            }
        }

        [Fact]
        public async Task GettingCoefficientsFixesTheFirstPointOfEachEmptyRow()
        {
            using (var runtime = await Runtime.Start())
            {
                var calibration = runtime.Calibration;
                calibration.Loaded();
                var grid = calibration.CalibrationGrid;
                var row = (CaseGridRowViewModel) grid.Rows.Single();
                // No row is made current here, because the command itself picks the row whose
                // first point it fixes and makes it current.
                await calibration.PollingStart();
                row.MeasuringValue.MeasuringValue = 3;
                Assert.True(grid.GetCoefficientCommand.CanExecute(null));

                // Pressed once more when the fix ends in "no signal" (Runtime.Fix tells why).
                for (var press = 0; press < 2 && !row.CheckPoints[0].Fixed; press++)
                    await ((AsyncCommand) grid.GetCoefficientCommand).ExecuteAsync();

                Assert.Same(row, grid.CurrentRow);
                Assert.True(row.CheckPoints[0].Fixed);
                // The point keeps the polled device signal 2 and the reference 3 entered above.
                Assert.Equal(new double?[] {2, 3}, new[] {row.CheckPoints[0].DeviceValue, row.CheckPoints[0].MeasuringValue});
                Assert.False(row.CheckPoints[1].Fixed);
                // Once the first point is fixed the row is no longer empty, and the command is
                // disabled.
                Assert.False(grid.GetCoefficientCommand.CanExecute(null));
            }
        }

        [Fact]
        public async Task WrittenCoefficientsAreHeldByTheDeviceAndAWrittenRowIsResetAlone()
        {
            using (var runtime = await Runtime.Start())
            {
                var row = await runtime.Calculated();
                var grid = runtime.Calibration.CalibrationGrid;
                Assert.True(grid.WriteCoefficientCommand.CanExecute(null));

                await ((AsyncCommand) grid.WriteCoefficientCommand).ExecuteAsync();

                // The coefficients come back as floats from the device, hence five decimal places.
                Assert.Equal(1.05, await runtime.Read(200), 5);
                Assert.Equal(0.9, await runtime.Read(300), 5);
                Assert.Equal(CalibrationStatus.Written, row.CalibrationStatus.Status);
                // Writing clears the current row, and in that state the row's reset is disabled,
                // so the test selects the row again before resetting.
                Assert.Null(grid.CurrentRow);
                Assert.False(row.CalibrationResetCommand.CanExecute(null));

                grid.CurrentRow = row;
                row.CalibrationResetCommand.Execute(null);
                Assert.Equal(CalibrationStatus.Empty, row.CalibrationStatus.Status);
                Assert.All(row.CheckPoints, p => Assert.False(p.Fixed));
                // Resetting a written row empties its status and points, but it keeps the shown K
                // and leaves the written coefficients in the device.
                Assert.Equal(1.05, row.CalibrationParameters[0].K.Value.Value, 6);
                Assert.Equal(1.05, await runtime.Read(200), 5);
            }
        }

        [Fact]
        public async Task ResettingAllRowsPutsBackTheCoefficientsTheDeviceHeld()
        {
            using (var runtime = await Runtime.Start())
            {
                var row = await runtime.Calculated();
                var grid = runtime.Calibration.CalibrationGrid;
                // A calculated but unwritten row leaves the device on the K 1 and B 0 used while
                // fixing points.
                Assert.Equal(new[] {1.0, 0.0}, new[] {await runtime.Read(200), await runtime.Read(300)});

                grid.ResetStatusCoefficientCommand.Execute(null);

                Assert.Equal(CalibrationStatus.Empty, row.CalibrationStatus.Status);
                Assert.All(row.CheckPoints, p => Assert.Null(p.DeviceValue));
                Assert.Null(grid.CurrentRow);
                // Resetting all rows writes back the 1.2 and 0.3 that Start put in the device
                // before calibration.
                Assert.Equal(1.2, await runtime.Read(200), 5);
                Assert.Equal(0.3, await runtime.Read(300), 5);
            }
        }

        [Fact]
        public async Task ThePresetHoldsWhileTheRowIsSelectedAndTheDeviceValueComesBackAfter()
        {
            using (var runtime = await Runtime.Start())
            {
                var calibration = runtime.Calibration;
                calibration.Loaded();
                var grid = calibration.CalibrationGrid;
                // Register 400 holds the 1 written by Start; selecting the row writes 2, the
                // sensor type chosen for U in the case editor, and clearing the selection writes 1
                // back.
                Assert.Equal(1, await runtime.Read(400, "Uinteger"));

                grid.CurrentRow = grid.Rows.Single();
                Assert.Equal(2, await runtime.Read(400, "Uinteger"));

                grid.CurrentRow = null;
                Assert.Equal(1, await runtime.Read(400, "Uinteger"));

                grid.CurrentRow = grid.Rows.Single();
                Assert.Equal(2, await runtime.Read(400, "Uinteger"));
                calibration.GridToolBar.Items[1].Command.Execute(null);
                Assert.Equal("I", ((ToolCalibrationCheckedViewModel) calibration.GridToolBar.Items[1]).CalibrationParameterName);
                Assert.Same(grid, calibration.CalibrationGrid);
                Assert.Equal(2, await runtime.Read(400, "Uinteger"));
            }
        }

        [Fact]
        public async Task TheJournalsRecordEachStep()
        {
            using (var runtime = await Runtime.Start())
            {
                var calibration = runtime.Calibration;
                // There are two journals: the view model's CaseLogging, whose shown content
                // depends on IsCheckLog, and the CaseLogger passed in by Start, whose Journal-kind
                // messages are checked last.
                var journal = calibration.CaseLogging;
                calibration.Loaded();
                var grid = calibration.CalibrationGrid;
                // Selecting and then clearing the row produces the two preset messages expected
                // below, in the order given there.
                grid.CurrentRow = grid.Rows.Single();
                grid.CurrentRow = null;

                // With IsCheckLog off, the journal shows the selected row's direction, parameter
                // and points; switching it on shows the plugin-loading message instead.
                Assert.Equal(new[] {"Вход: U. 3 V; 11 V"}, journal.JournalContent.Journal.Select(m => m.Message));
                journal.IsCheckLog = true;
                Assert.Equal(new[] {"Загружен плагин \"TRM210 (Modbus)\"."}, journal.JournalContent.Journal.Select(m => m.Message));
                Assert.Equal(new[] {"Восстановление первоначальных настроек предустановок", "Установка новых настроек предустановок"},
                    runtime.Journal.Messages.Where(m => m.Kind == TypeCaseLog.Journal).Select(m => m.Message));
            }
        }
    }
}
