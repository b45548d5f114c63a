/*
 * Runs the MX210 case-editor plug-in's view model end to end on a Bench. A device map and an empty
 * case are written, the tool connects through the hand-over file, and the editor is driven from
 * invalid to valid. The produced case is checked for its services, registers and tooltip. It is
 * then saved and reopened to show that the editor restores its choices.
 */
using System.Linq;
using System.Threading.Tasks;
using Calibration.Configuration;
using Calibration.Configuration.Communications;
using Calibration.Configuration.TreeNodes;
using CalibrationCaseToolMx210.ViewModels;
using CalibrationUtilityTool.ViewModels;
using DevExpress.Mvvm.POCO;
using Xunit;

namespace CalibrationTool.Tests
{
    public class EditorTests
    {
        [Fact]
        public async Task PluginEditsDirectionsParametersStrategiesRangesAndPointsRefusesAMissingRangeAndProducesTheCase()
        {
            using (var bench = new Bench())
            {
                bench.WriteMap();
                bench.WriteCase("1.case", Bench.DeviceName, "New");
                var device = await HandOver.ConnectAsync(HandOver.Read(bench.HandOverFile));
                // Built through DevExpress's ViewModelSource so the view model gets its generated
                // POCO members; the TypeCatalog supplies exactly one plug-in.
                var tool = ViewModelSource.Create(() => new CalibratorViewModel(device, bench.CaseFolder, bench.MapFolder, bench.CaseTools));
                var module = tool.CaseTools.Single();
                Assert.Equal("MX210 calibration case", module.Title);

                // What the plug-in's CreateCaseTool makes besides its WPF view.
                var editor = ViewModelSource.Create(() => new MainViewModel(tool.SelectedCase, tool.LoadMap()));
                // Editing must be switched on first, and an empty case is not yet valid.
                editor.SetEditing(true);
                Assert.False(editor.IsValid);

                editor.ChannelContent.InputDirectionChannel.Checked = true;
                editor.ChannelContent.InputDirectionChannel.Parameters.Single(p => p.Id == "I").Checked = false;
                editor.CaseContent.InputStrategies.SelectedId = "MeasurementMeans";
                editor.CaseContent.OutputStrategies.SelectedId = "MeasurementMeans";
                var u = editor.CalibrationContent.Rows.Single(r => r.Direction.Id == "Input" && r.Parameter.Id == "U");
                Assert.True(u.IsVisible);
                Assert.False(editor.CalibrationContent.Rows.Single(r => r.Direction.Id == "Input" && r.Parameter.Id == "I").IsVisible);
                // The indexer returns the row's validation error for the named property; no sensor
                // has been chosen yet.
                Assert.Equal("A value must be chosen", u.SensorType["SelectedId"]);
                Assert.False(editor.IsValid);

                // Sensor 2 is the 0..10 V range, so the check point mask ends in V.
                u.SensorType.SelectedId = 2;
                Assert.Equal("####0.###### V", u.CheckPoints[0].Mask);
                u.CheckPoints[0].Value = 1;
                u.CheckPoints[1].Value = 9;
                // Check points alone do not make the case valid; the test expects validity only
                // once the output direction is on as well.
                Assert.False(editor.IsValid);
                editor.ChannelContent.OutputDirectionChannel.Checked = true;
                Assert.True(editor.IsValid);

                var edited = editor.GetConfiguration();
                Assert.Equal(100, edited.Order);
                var input = edited.Services.Single().Devices.Single(d => d.Direction == TypeDirectionIO.Input);
                Assert.Equal("MeasurementMeans", input.CalibrationType);
                var parameter = input.Parameters.Single();
                Assert.Equal(new object[] {"U", "V"}, new object[] {parameter.Configuration.Name, parameter.Configuration.Unit});
                Assert.Equal(new[] {1f, 9f}, parameter.CheckPoints.Select(c => c.Value));
                Assert.Equal("mA", edited.Services.Single().Devices.Single(d => d.Direction == TypeDirectionIO.Output).Parameters.Single().Configuration.Unit);
                Assert.Equal(new[] {"Signal:100", "EQL:400", "Incline:200", "Offset:300", "Signal:104", "EQL:402", "Incline:204", "Offset:304"},
                    edited.Nodes.OfType<Parameter>().Select(p => p.Name + ":" + ((ModbusCommunication) p.Communication).Register));
                Assert.Equal("Input: Measurement means(2 points)\nVoltage[0..10V]\nOutput: Measurement means(2 points)\nCurrent[4..20mA]", edited.Tooltip);

                // The produced case, saved and opened again, edits on from where it was left.
                bench.WriteCase("1.case", Bench.DeviceName, "New", edited);
                var again = ViewModelSource.Create(() => new MainViewModel(tool.SelectedCase, tool.LoadMap()));
                var row = again.CalibrationContent.Rows.Single(r => r.Direction.Id == "Input" && r.Parameter.Id == "U");
                // Visibility, the chosen sensor and a check point value all come back from the
                // saved case.
                Assert.Equal(new object[] {true, 2, 9.0}, new object[] {row.IsVisible, row.SensorType.SelectedId, row.CheckPoints[1].Value});
                Assert.Equal("MeasurementMeans", again.CaseContent.InputStrategies.SelectedId);
                Assert.True(again.IsValid);
            }
        }
    }
}
