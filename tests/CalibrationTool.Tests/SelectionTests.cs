/*
 * Checks how the calibrator offers cases for a device handed over through the bench's hand-over
 * file. Only cases of that device are offered, or, for an Mx device, cases of a container that a
 * map names. Choosing a case sets the tool's SelectedCase and stores its name as LastSelectedCase
 * in the application settings, so a new CalibratorViewModel for the same device starts on that
 * case. A plain device gets a DeviceCalibrationSelectionViewModel, while an Mx device whose tree
 * is read from an image gets a ContainerCalibrationSelectionViewModel.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Calibration.DeviceMap;
using CalibrationUtilityTool.Interaction;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Helpers;
using Jalmenex.Common.Tools.Serialization;
using Mx.Tests;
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
                // This case belongs to another device and must not be offered.
                bench.WriteCase("2.case", "TRM500", "Other device");
                var outputCase = Calibration.Configuration.ConfigurationCase.CreateCase();
                // Order 3 marks this case, so the chosen case can be told apart from the first
                // one, whose order is 0.
                outputCase.Order = 3;
                bench.WriteCase("3.case", Bench.DeviceName, "Outputs", outputCase);
                var device = await HandOver.ConnectAsync(HandOver.Read(bench.HandOverFile));
                // Connecting reads the hand-over file and yields the bench device by name.
                Assert.Equal(Bench.DeviceName, device.DeviceName);

                var tool = ViewModelSource.Create(() => new CalibratorViewModel(device, bench.CaseFolder, bench.MapFolder, bench.CaseTools));
                var selection = Assert.IsAssignableFrom<DeviceCalibrationSelectionViewModel>(tool.Selection);
                // The TRM500 case is left out of the offer.
                Assert.Equal(new[] {"Inputs", "Outputs"}, selection.CaseItems.Select(c => c.Name));
                Assert.Equal("Modbus", selection.CalibrationEntity.ProtocolName);

                var outputs = selection.CaseItems[1].Id;
                selection.CaseSelected = outputs;
                // The choice is stored by case name in the application settings, and the second
                // view model below reads it from there.
                Assert.Equal("Outputs", CalibrationUtilityTool.ViewModels.Properties.Settings.Default.LastSelectedCase);
                Assert.Equal(3, tool.SelectedCase.Order);

                var again = ViewModelSource.Create(() => new CalibratorViewModel(device, bench.CaseFolder, bench.MapFolder, bench.CaseTools));
                Assert.Equal(outputs, again.Selection.CaseSelected);
                selection.CaseSelected = selection.CaseItems[0].Id;
                // Choosing the first case switches SelectedCase back to it.
                Assert.Equal(0, tool.SelectedCase.Order);
            }
        }

        /// <summary>
        /// An Mx device handed over as the configurer hands it over (its protocol name and line):
        /// the tool reads its tree, offers the containers the device maps name (Measure 0x0301, not
        /// Archive 0x9F01) and the cases kept under the chosen container.
        /// </summary>
        [Fact]
        public async Task CasesOfACalibrationContainerAreOfferedAndTheLastChosenIsChosenAgain()
        {
            using (var bench = new Bench())
            {
                var image = new MxImage();
                image.Folder(0x0100, "Device", () =>
                {
                    image.Folder(0x0301, "Measure", () => image.Parameter(ValueTypes.Float, 4, "Signal", 100));
                    image.Folder(0x9F01, "Archive", () => image.Parameter(ValueTypes.Unsigned, 2, "Period", 0x30));
                });
                // The program image is built for container 0x0301 and saved as program.bin, which
                // device.mx names; loading device.mx gives the bench device the image's tree.
                File.WriteAllBytes(Path.Combine(bench.Folder, "program.bin"), CryptoHelper.Encrypt(image.Program(0x0301), ""));
                File.WriteAllLines(Path.Combine(bench.Folder, "device.mx"), new[] {"name MX-210", "version 1.04", "factory 1234567", "protocol 4", "program program.bin"});
                bench.Device.LoadMx(Path.Combine(bench.Folder, "device.mx"));
                var mx = FenleLix.Localization.Properties.Resources.MxProtocol;
                // The hand-over names the Mx protocol by its localized resource string and points
                // at the bench's TCP port on loopback.
                File.WriteAllText(bench.HandOverFile, Serialization.SerializeJson(new AdjustmentParametersInfo
                {
                    ProtocolName = mx, Communication = new TcpCommunicationSettings {IpAddress = "127.0.0.1", IpPort = bench.TcpPort.ToString()}
                }, AdjustmentParametersInfo.KnownType));
                // The only map is for 0x301, and it decides both which container the selection
                // offers and which map LoadMap returns.
                new ConfigurationMapProviderJSON().SaveConfiguration(Path.Combine(bench.MapFolder, "measure.map"),
                    new ConfigurationMapMetadata {Dev = "0x301", ProtocolType = mx, Ver = 1}, new ConfigurationMap());
                bench.WriteCase("1.case", "0x301", "Measure inputs", null, mx);
                // This case belongs to the Archive container and is left out of the offer.
                bench.WriteCase("2.case", "0x9F01", "Archive", null, mx);
                var outputCase = Calibration.Configuration.ConfigurationCase.CreateCase();
                outputCase.Order = 5;
                bench.WriteCase("3.case", "0x301", "Measure outputs", outputCase, mx);

                // The map folder is passed to the connection as well as to the tool.
                var device = await HandOver.ConnectAsync(HandOver.Read(bench.HandOverFile), "", bench.MapFolder);
                var tool = ViewModelSource.Create(() => new CalibratorViewModel(device, bench.CaseFolder, bench.MapFolder, bench.CaseTools));

                var selection = Assert.IsAssignableFrom<ContainerCalibrationSelectionViewModel>(tool.Selection);
                Assert.Equal(new[] {"Measure"}, selection.Identities.Select(c => c.Caption));
                // The entity identity is given as 0x301, the same form the map and cases use,
                // rather than 0x0301.
                Assert.Equal(new[] {"0x301", mx, "Measure"}, new[] {selection.CalibrationEntity.Identity, selection.CalibrationEntity.ProtocolName, selection.CalibrationEntity.Caption});
                Assert.Equal(new[] {"Measure inputs", "Measure outputs"}, selection.CaseItems.Select(c => c.Name));
                Assert.Equal("0x301", tool.LoadMap().Dev);

                var outputs = selection.CaseItems[1].Id;
                selection.CaseSelected = outputs;
                Assert.Equal("Measure outputs", CalibrationUtilityTool.ViewModels.Properties.Settings.Default.LastSelectedCase);
                Assert.Equal(5, tool.SelectedCase.Order);
                var again = ViewModelSource.Create(() => new CalibratorViewModel(device, bench.CaseFolder, bench.MapFolder, bench.CaseTools));
                Assert.Equal(outputs, again.Selection.CaseSelected);
            }
        }
    }
}
