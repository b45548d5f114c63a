using System;
using System.Linq;
using System.Threading.Tasks;
using Calibration.Configuration.Communications;
using Calibration.Configuration.TreeNodes;
using CalibrationCaseCommon.Cases;
using CalibrationCaseCommon.ViewModels.GridViewModel;
using CalibrationCaseCommon.Logging;
using CalibrationCaseToolMx210.ViewModels;
using CalibrationUtilityTool.CommonObject;
using CalibrationUtilityTool.ViewModels;
using DevExpress.Mvvm.POCO;

namespace CalibrationTool.Tests
{
    /// <summary>
    /// A case made with the case editor for the TRM210 (U on input channel 0 at 0..10 V, points 3
    /// and 11; I on output channel 2), opened in the case runtime over the connected device, whose
    /// U channel gives a signal of 2 and holds K 1.2, B 0.3 and range 1 before calibration.
    /// </summary>
    public sealed class Runtime : IDisposable
    {
        private Runtime(Bench bench, Device device, CaseCalibrationViewModel calibration, CaseLogger journal)
        {
            Bench = bench;
            Device = device;
            Calibration = calibration;
            Journal = journal;
        }

        public Bench Bench { get; }

        public Device Device { get; }

        public CaseCalibrationViewModel Calibration { get; }

        public CaseLogger Journal { get; }

        public static async Task<Runtime> Start()
        {
            var bench = new Bench(new ushort[] {100, 101, 104, 105, 200, 201, 204, 205, 300, 301, 304, 305, 400, 402}.Select(r => $"holding {r} 0").ToArray());
            bench.WriteMap();
            bench.WriteCase("1.case", Bench.DeviceName, "MX210");
            var device = await HandOver.ConnectAsync(HandOver.Read(bench.HandOverFile));
            var tool = ViewModelSource.Create(() => new CalibratorViewModel(device, bench.CaseFolder, bench.MapFolder, bench.CaseTools));

            var editor = ViewModelSource.Create(() => new MainViewModel(tool.SelectedCase, tool.LoadMap()));
            editor.ChannelContent.InputDirectionChannel.Checked = true;
            editor.ChannelContent.InputDirectionChannel.Parameters.Single(p => p.Id == "I").Checked = false;
            editor.ChannelContent.OutputDirectionChannel.Checked = true;
            editor.CaseContent.InputStrategies.SelectedId = "MeasurementMeans";
            editor.CaseContent.OutputStrategies.SelectedId = "MeasurementMeans";
            var u = editor.CalibrationContent.Rows.Single(r => r.Direction.Id == "Input" && r.Parameter.Id == "U");
            u.SensorType.SelectedId = 2;
            u.CheckPoints[0].Value = 3;
            u.CheckPoints[1].Value = 11;
            bench.WriteCase("1.case", Bench.DeviceName, "MX210", editor.GetConfiguration());

            var runtime = new Runtime(bench, device, null, null);
            await runtime.Write(100, 2);
            await runtime.Write(200, 1.2f);
            await runtime.Write(300, 0.3f);
            await runtime.Write(400, 1, "Uinteger");

            var journal = new CaseLogger();
            var calibration = ViewModelSource.Create(() => new CaseCalibrationViewModel(tool.SelectedCase, device, journal));
            return new Runtime(bench, device, calibration, journal);
        }

        /// <summary>A device value written through the device's own communication, as a case node names it.</summary>
        public async Task Write(ushort register, float value, string valueType = "Float")
        {
            var parameter = Node(register, valueType).ToDeviceParameter(Device);
            parameter.Value = valueType == "Float" ? (object) Convert.ToDecimal(value) : Convert.ToUInt64(value);
            await Device.DeviceCommunication.WriteParameters(new[] {parameter});
        }

        public async Task<double> Read(ushort register, string valueType = "Float")
        {
            var parameter = Node(register, valueType).ToDeviceParameter(Device);
            return Convert.ToDouble((await Device.DeviceCommunication.ReadParametersValues(new[] {parameter}))[parameter]);
        }

        private static Parameter Node(ushort register, string valueType) => new Parameter(1, 0, valueType)
        {
            Communication = new ModbusCommunication {Register = register, Length = valueType == "Float" ? 2u : 1u}
        };

        /// <summary>
        /// The U row of the first grid selected and polled, its two points fixed at signals 2 and
        /// 10 against references 3 and 11.4 (K 1.05, B 0.9), or another second reference.
        /// </summary>
        public async Task<CaseGridRowViewModel> Calculated(double secondReference = 11.4)
        {
            Calibration.Loaded();
            var row = (CaseGridRowViewModel) Calibration.CalibrationGrid.Rows.Single();
            Calibration.CalibrationGrid.CurrentRow = row;
            await Calibration.PollingStart();
            await Fix(row, 0, 2, 3);
            await Fix(row, 1, 10, secondReference);
            return row;
        }

        /// <summary>
        /// The device signal set and the point fixed against the reference, as the user presses
        /// its button; pressed once more when the fix ends in "no signal": the pool closes a link
        /// idle for 5 s (as it is while the first point's default coefficients settle), and a
        /// reading taken at that moment fails.
        /// </summary>
        public async Task Fix(CaseGridRowViewModel row, int point, float signal, double reference)
        {
            await Write(100, signal);
            var status = point == 0 ? CalibrationStatus.InFixation : CalibrationStatus.Calculated;
            for (var press = 0; press < 2 && row.CalibrationStatus.Status != status; press++)
            {
                await Until(() => row.Signal.Signal == signal);
                row.MeasuringValue.MeasuringValue = reference;
                await ((DevExpress.Mvvm.AsyncCommand) row.CheckPoints[point].PointFixed.Command).ExecuteAsync();
                // The status follows the fixed point on the polling thread.
                await Until(() => row.CalibrationStatus.Status == status);
            }
        }

        /// <summary>Waits up to 10 s for the polled state to arrive.</summary>
        public static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
            {
                await Task.Delay(100);
            }
        }

        public void Dispose()
        {
            Calibration?.PollingStop();
            Bench.Dispose();
        }
    }
}
