using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using FenleLix.ViewModels;
using FenleLix.ViewModels.ArchiveViewModels;
using MxCommunicationTcp.InfrastructureLayer.Details;
using CommonMxCommunication.DeviceStructs.Gateway;
using CommonMxCommunication.Factories.Gateway;
using Configurer.CommonObjects.Services;
using FenleLix.GatewayModel;
using Configurer.CommonObjects.ConfigurationClasses;
using Xunit;

namespace DeviceServices.Tests
{
    public class ConfigurerTests
    {
        private static Task<Configurer.CommonObjects.ProjectClasses.Device> Find(int port, string password = "") =>
            new ReadConfigurationService().ReadConfigurationAsync(IPAddress.Loopback, port, 1, password, CancellationToken.None);

        /// <summary>
        /// The archive button's view model asks the folder through the service its view registers;
        /// a cancelled dialog reads nothing. (Reading goes on through DeviceViewModel.IsBusy, which
        /// needs the device's tree view, a WPF view.)
        /// </summary>
        [Fact]
        public async Task ArchiveViewModelAsksTheFolderAndACancelledDialogReadsNothing()
        {
            var ui = new UiServices();
            var archive = ViewModelSource.Create(() => new ArchiveViewModel(new DeviceViewModel[0], null));
            ((ISupportServices) archive).ServiceContainer.RegisterService(ui);

            await archive.ReadArchive();

            Assert.Same(ui, archive.FolderService);
            Assert.Empty(ui.Notifications);
        }

        /// <summary>
        /// The gateway window's chain (UniversalGatewayViewModel, a WPF dialog's model): modes,
        /// routes count and routes from the device's parameters, the RS-485 master mode and a
        /// route written as its record, the other records cleared, and all read back.
        /// </summary>
        [Fact]
        public async Task J33_GatewayRoutingTableIsReadEditedAndWritten()
        {
            using (var standIn = new MxStandIn(gateway: true))
            {
                var device = await Find(standIn.Port);
                var service = device.DeviceCommunication.GetService<IUniversalGatewayService>();
                await device.ReadParameters();
                Assert.Equal(new[] {"Ethernet master", "RS-485 master"}, DeviceInformationManager.GetAvailableModes(device).Select(m => m.Title));
                Assert.Equal("Ethernet master", DeviceInformationManager.GetGatewayMode(device).Title);
                Assert.Equal(2, DeviceInformationManager.GetRoutesCount(device));
                Assert.All(DeviceInformationManager.GetGatewayRoutes(device), route => Assert.True(Helper.IsEmpty(route)));

                var record = RoutingTableRecordFactory.Create(typeof(UARTMasterRoute), RouteInterfaceFactory.Create(HexConverter.ToHexString(
                        RouteInterfaceInFactory.Create(service, device.DeviceName, typeof(UARTMasterRoute)).ToString())), new RoutePort("0"),
                    RouteSlaveIdFactory.Create("1"), RouteInterfaceFactory.Create("192.168.0.10"), RoutePortFactory.Create("1F6"),
                    RouteSlaveIdFactory.Create("2"), RouteProtocolConversion.MODBUS_RTU_RTU_TCP, new RouteComment("pump"), 1, false);
                await service.SetMasterConfiguration(1);
                await service.WriteRoutingTableRecord(record.ToString(), 1);
                foreach (var index in new[] {0, 2})
                    await service.WriteRoutingTableRecord("", index);

                await device.ReadParameters();
                Assert.Equal("RS-485 master", DeviceInformationManager.GetGatewayMode(device).Title);
                var routes = DeviceInformationManager.GetGatewayRoutes(device);
                var read = (RoutingTableLongRecord) RoutingTableRecordFactory.Create(routes[1], 1);
                Assert.Equal("40;0;1;192.168.0.10;1F6;2;2;pump", read.ToString());
                Assert.IsType<RouteIpAddress>(read.InterfaceOut);
                Assert.True(Helper.IsEmpty(routes[0]) && Helper.IsEmpty(routes[2]));
                Assert.Throws<FormatException>(() => RoutingTableRecordFactory.Create("40;0;1", 0));
            }
        }

        /// <summary>
        /// The archive configuration window's settings (ConfigureArchiveViewModel's children; the
        /// window itself is a WPF dialog): the device's limits, a refused value, the overwrite
        /// period from the archived parameters, and the settings written to the device.
        /// </summary>
        [Fact]
        public async Task J35_ArchivePeriodFilesAndVolumeAreConfiguredWithTheirOverwritePeriod()
        {
            using (var standIn = new MxStandIn(new[] {"T", "2026-01-01T00:00:00;1"}))
            {
                var device = new DeviceViewModel(await Find(standIn.Port));
                await device.Device.ReadParameters();
                var period = ArchivePeriodSettingViewModel.Create(device, null);
                var files = ArchiveFilesAmountSettingViewModel.Create(device, null);
                var volume = ArchiveVolumeSettingViewModel.Create(device, null);
                Assert.Equal(new ulong[] {60, 10, 100}, new[] {period.ArchivePeriod, files.ArchiveFilesAmount, volume.ArchiveVolume});
                Assert.Equal(new ulong[] {1, 3600}, new[] {period.Min, period.Max});

                period.ArchivePeriodString = "3601";
                Assert.False(period.IsValid);
                Assert.Equal(string.Format(FenleLix.Localization.Properties.Resources.ConfigureArchive_ErrorValidation, 1, 3600), period.Error);
                period.ArchivePeriodString = "0120";
                files.ArchiveFilesAmountString = "20";
                Assert.True(period.IsValid && files.IsValid && volume.IsValid);
                Assert.Equal("120", period.ArchivePeriodString);

                var sizes = device.Device.AllDeviceParameters.SelectMany(p => p.Options).OfType<Configurer.CommonObjects.Options.ArchiveOption>()
                    .GroupBy(o => o.ValueSize).Select(g => Tuple.Create((uint) g.Key, (uint) g.Count())).ToList();
                Assert.Equal(TimeSpan.FromSeconds(20 * 100 * 120 / 18), ArchiveDepthCalculation.ArchiveDepthCalculationFactory.GetInstance("")
                    .Calculate((uint) files.ArchiveFilesAmount, (uint) volume.ArchiveVolume, (uint) period.ArchivePeriod, sizes));

                Parameter Option(string name) => device.Device.AllDeviceParameters.First(p => p.Options.Any(o => o.Name == name));
                Option("ArchivingPeriodOption").Value = period.ArchivePeriod;
                Option("ArchiveFilesAmountOption").Value = files.ArchiveFilesAmount;
                Option("ArchiveVolumeOption").Value = volume.ArchiveVolume;
                await device.Device.WriteParameters(new[] {Option("ArchivingPeriodOption"), Option("ArchiveFilesAmountOption"), Option("ArchiveVolumeOption")});
                Assert.Equal(new ushort[] {120, 20, 100}, new ushort[] {0x30, 0x31, 0x32}.Select(r => standIn.Device.Value("holding", r)));
            }
        }

        /// <summary>
        /// The calibration button is offered for a device with a calibration service; the
        /// hand-over the adjustment writes before starting the tool (AdjustmentViewModel.SaveInfo;
        /// StartAdjustment itself disables the WPF main window) is read back as the tool reads it.
        /// </summary>
        [Fact]
        public async Task J28_CalibrationHandOverIsWrittenForTheTool()
        {
            var programData = typeof(Jalmenex.Configuration.Default).GetField(nameof(Jalmenex.Configuration.Default.ProgramDataPath));
            var saved = programData.GetValue(null);
            using (var standIn = new MxStandIn())
            {
                try
                {
                    programData.SetValue(null, standIn.Folder);
                    var communication = (await Find(standIn.Port)).DeviceCommunication;
                    Assert.NotNull(communication.GetService<ICalibrationService>());

                    typeof(FenleLix.ViewModels.AdjustmentViewModel).GetMethod("SaveInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(new FenleLix.ViewModels.AdjustmentViewModel(null), new object[] {communication});

                    var handOver = (CalibrationUtilityTool.Interaction.AdjustmentParametersInfo) Jalmenex.Common.Tools.Serialization.Serialization.DeserializeJson(
                        File.ReadAllText(Jalmenex.Configuration.Default.AdjustmentToolParameterFilePath),
                        typeof(CalibrationUtilityTool.Interaction.AdjustmentParametersInfo), CalibrationUtilityTool.Interaction.AdjustmentParametersInfo.KnownType);
                    Assert.Equal(communication.ProtocolName, handOver.ProtocolName);
                    var tcp = Assert.IsType<CalibrationUtilityTool.Interaction.TcpCommunicationSettings>(handOver.Communication);
                    Assert.Equal(new[] {"127.0.0.1", standIn.Port.ToString()}, new[] {tcp.IpAddress, tcp.IpPort.ToString()});
                }
                finally
                {
                    programData.SetValue(null, saved);
                }
            }
        }

        /// <summary>
        /// Factory defaults (the ribbon's button needs the read/write service): every writable
        /// parameter with a factory value takes it, and the device is written as any edit is.
        /// </summary>
        [Fact]
        public async Task J23_FactoryDefaultsAreWritten()
        {
            using (var standIn = new MxStandIn(new[] {"T", "2026-01-01T00:00:00;1"}))
            {
                var device = new DeviceViewModel(await Find(standIn.Port));
                Assert.NotNull(device.Device.DeviceCommunication.GetService<IReadWriteService>());
                await device.Device.ReadParameters();
                var period = device.Device.AllDeviceParameters.Single(p => p.Name == "Period");
                Assert.Equal(60UL, period.Value);

                FactoryDefaultViewModel.Create(new[] {device}).SetDefault();
                await device.Device.WriteParameters(device.Device.AllDeviceParameters.Where(p => p.IsChanged).ToList());

                Assert.Equal(30UL, period.Value);
                Assert.Equal(30, standIn.Device.Value("holding", 0x30));
                Assert.Equal(10, standIn.Device.Value("holding", 0x31));
            }
        }

        /// <summary>
        /// Copy and paste of a catalogue's values in the tree (the clipboard view model's actions,
        /// which the tree's context menu runs), then written to the other device.
        /// </summary>
        [Fact]
        public async Task J22_CatalogueValuesAreCopiedAndPastedToAnotherDevice()
        {
            using (var first = new MxStandIn(new[] {"T", "2026-01-01T00:00:00;1"}))
            using (var second = new MxStandIn(new[] {"T", "2026-01-01T00:00:00;1"}))
            {
                var source = await Find(first.Port);
                var target = await Find(second.Port);
                await source.ReadParameters();
                Catalogue(source).Parameters[0].Value = 90UL;
                await source.WriteParameters(new[] {Catalogue(source).Parameters[0]});
                var clipboard = FenleLix.ViewModels.ClipboardViewModels.ClipboardViewModel.Create(null, new FenleLix.InfrastructureLayer.Details.Factories.DevicePasteHelperFactory());

                clipboard.CopyParametersAction(Catalogue(source), source);
                clipboard.PasteParametersAction(Catalogue(target), target);
                await target.WriteParameters(target.AllDeviceParameters.Where(p => p.IsChanged).ToList());

                Assert.Equal(new ushort[] {90, 10, 100}, new ushort[] {0x30, 0x31, 0x32}.Select(r => second.Device.Value("holding", r)));
            }

            ParameterCatalogue Catalogue(Configurer.CommonObjects.ProjectClasses.Device device) => device.RootParameterCatalogue.SubCatalogues.Single(c => c.Name == "Archive");
        }
    }
}
