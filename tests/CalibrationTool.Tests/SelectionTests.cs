using System.Linq;
using System.Threading.Tasks;
using CalibrationUtilityTool.ViewModels;
using CalibrationUtilityTool.ViewModels.CalibrationSelectionViewModels;
using DevExpress.Mvvm.POCO;
using Xunit;

namespace CalibrationTool.Tests
{
    public class SelectionTests
    {
        [Fact]
        public async Task CasesOfTheHandedOverDeviceAreOfferedAndTheLastChosenIsChosenAgain()
        {
            using (var bench = new Bench())
            {
                bench.WriteCase("1.case", Bench.DeviceName, "Inputs");
                bench.WriteCase("2.case", "TRM500", "Other device");
                var outputCase = Calibration.Configuration.ConfigurationCase.CreateCase();
                outputCase.Order = 3;
                bench.WriteCase("3.case", Bench.DeviceName, "Outputs", outputCase);
                var device = await HandOver.ConnectAsync(HandOver.Read(bench.HandOverFile));
                Assert.Equal(Bench.DeviceName, device.DeviceName);

                var tool = ViewModelSource.Create(() => new CalibratorViewModel(device, bench.CaseFolder, bench.MapFolder, bench.CaseTools));
                var selection = Assert.IsAssignableFrom<DeviceCalibrationSelectionViewModel>(tool.Selection);
                Assert.Equal(new[] {"Inputs", "Outputs"}, selection.CaseItems.Select(c => c.Name));
                Assert.Equal("Modbus", selection.CalibrationEntity.ProtocolName);

                var outputs = selection.CaseItems[1].Id;
                selection.CaseSelected = outputs;
                Assert.Equal("Outputs", CalibrationUtilityTool.ViewModels.Properties.Settings.Default.LastSelectedCase);
                Assert.Equal(3, tool.SelectedCase.Order);

                var again = ViewModelSource.Create(() => new CalibratorViewModel(device, bench.CaseFolder, bench.MapFolder, bench.CaseTools));
                Assert.Equal(outputs, again.Selection.CaseSelected);
                selection.CaseSelected = selection.CaseItems[0].Id;
                Assert.Equal(0, tool.SelectedCase.Order);
            }
        }
    }
}
