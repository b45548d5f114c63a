using System;
using System.Collections.Generic;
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
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.ConfigurationClasses;
using Xunit;
using Resources = FenleLix.Localization.Properties.Resources;

namespace DeviceServices.Tests
{
    public class ConfigurerTests
    {
        // App.OnStartup sets up the analytics that the windows' buttons report to.
        static ConfigurerTests() => FenleLix.ApplicationLayer.Analytics.AnalyticsFacade.Initialize(new FenleLix.InfrastructureLayer.Details.Analytics.YandexAnalytics());

        private static Task<Configurer.CommonObjects.ProjectClasses.Device> Find(int port, string password = "") =>
            new ReadConfigurationService().ReadConfigurationAsync(IPAddress.Loopback, port, 1, password, CancellationToken.None);

        /// <summary>The configurer's tree factory as MainWindowViewModel's Model setter makes it (no watch).</summary>
        private static readonly FenleLix.Factories.TreeViewModelsFactory Trees = new FenleLix.Factories.TreeViewModelsFactory(new FenleLix.Factories.TypableValueFactory(), null,
            FenleLix.ViewModels.ClipboardViewModels.ClipboardViewModel.Create(null, new FenleLix.InfrastructureLayer.Details.Factories.DevicePasteHelperFactory()),
            FenleLix.ViewModels.ReadWriteTreeNodesViewModels.ReadWriteTreeNodesViewModel.Create(null),
            FenleLix.ViewModels.ExpandCollapseTreeNodesViewModels.ExpandCollapseTreeNodesViewModel.Create(null), null,
            new Jalmenex.GraphicsUtility.Services.GraphicsUtilityCommunicationService());

        /// <summary>A device in the project as MainWindowViewModel makes it, with the tree plug-in's view.</summary>
        private static DeviceViewModel InProject(Configurer.CommonObjects.ProjectClasses.Device device) => ViewModelSource.Create(() =>
            new DeviceViewModel(device, new TreeViewModule.DevExpressControls.TreeModule().CreateView(), Trees, new List<List<MenuButtonViewModel>>(), new List<MenuButtonViewModel>()));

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
        /// The gateway window's model as its ribbon button makes it (UniversalGatewayViewModel, a
        /// WPF dialog's model), on a device holding old records that the grid does not show: in
        /// RS-485 master mode each route is written at its position and every other record cleared,
        /// with two routes and after one is deleted; an invalid address disables Apply.
        /// </summary>
        [Fact]
        public async Task GatewayRoutesAreWrittenAtTheirPositionsAndTheOtherRecordsCleared()
        {
            using (var standIn = new MxStandIn(gateway: true))
            {
                var found = await Find(standIn.Port);
                var service = found.DeviceCommunication.GetService<IUniversalGatewayService>();
                foreach (var index in new[] {0, 2})
                    await service.WriteRoutingTableRecord("2;0;G;40;0;S;0;", index);
                await found.ReadParameters();
                var device = InProject(found);
                var ui = new UiServices();
                var gateway = ViewModelSource.Create(() => new UniversalGatewayViewModel(device, ui, new Configurer.CommonObjects.ProjectClasses.Project()));
                Assert.Equal(Resources.UniversalGateway_MasterEthernet, gateway.SelectedMode);
                async Task<string[]> Records() => new[] {await service.ReadRoutingTableRecord(0), await service.ReadRoutingTableRecord(1), await service.ReadRoutingTableRecord(2)};

                gateway.SelectedMode = Resources.UniversalGateway_MasterRS485;
                gateway.AddRoute();
                Assert.True(gateway.AcceptSettingsButtonIsEnabled);
                await gateway.AcceptSettings();
                Assert.Equal(new[] {"", "40;0;1;0.0.0.1;1F6;1;2;", "40;0;2;0.0.0.2;1F6;1;2;"}, await Records());
                Assert.Equal(1, standIn.Device.Value("holding", 0x40));

                gateway.DeleteRoute(gateway.Routes[1]);
                await gateway.AcceptSettings();
                Assert.Equal(new[] {"", "40;0;1;0.0.0.1;1F6;1;2;", ""}, await Records());
                Assert.True(ui.Notifications.All(n => n.IsPositive));

                gateway.Routes[0].IpAddress.Value = "300.1.1.1";
                Assert.False(gateway.AcceptSettingsButtonIsEnabled);
            }
        }

        /// <summary>
        /// The archive configuration window's settings (ConfigureArchiveViewModel's children; the
        /// window itself is a WPF dialog): the device's limits, a refused value, the overwrite
        /// period from the archived parameters, and the settings written to the device.
        /// </summary>
        [Fact]
        public async Task ArchivePeriodFilesAndVolumeAreConfiguredWithTheirOverwritePeriod()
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
        public async Task CalibrationHandOverIsWrittenForTheTool()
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
        public async Task FactoryDefaultsAreWritten()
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
        /// Copy and paste of a catalogue's values through the tree's context commands, as the
        /// configurer's tree factory builds them: paste is offered for a catalogue of the same
        /// shape only, and the pasted values are written to the other device.
        /// </summary>
        [Fact]
        public async Task CatalogueValuesArePastedIntoACatalogueOfTheSameShapeAndWritten()
        {
            using (var first = new MxStandIn(new[] {"T", "2026-01-01T00:00:00;1"}))
            using (var second = new MxStandIn(new[] {"T", "2026-01-01T00:00:00;1"}))
            {
                var source = await Find(first.Port);
                var target = await Find(second.Port);
                await source.ReadParameters();
                Catalogue(source, "Archive").Parameters[0].Value = 90UL;
                await source.WriteParameters(new[] {Catalogue(source, "Archive").Parameters[0]});
                var sourceTree = Trees.ConstructTree(source.RootParameterCatalogue, source);
                var targetTree = Trees.ConstructTree(target.RootParameterCatalogue, target);

                Command(sourceTree, "Archive", Resources.CopyValuesTxt).Execute(null);
                Assert.False(Command(targetTree, "Measure", Resources.PasteValuesTxt).CanExecute(null));
                var paste = Command(targetTree, "Archive", Resources.PasteValuesTxt);
                Assert.True(paste.CanExecute(null));
                paste.Execute(null);
                await target.WriteParameters(target.AllDeviceParameters.Where(p => p.IsChanged).ToList());

                Assert.Equal(new ushort[] {90, 10, 100}, new ushort[] {0x30, 0x31, 0x32}.Select(r => second.Device.Value("holding", r)));
            }

            ParameterCatalogue Catalogue(Configurer.CommonObjects.ProjectClasses.Device device, string name) => device.RootParameterCatalogue.SubCatalogues.Single(c => c.Name == name);
            System.Windows.Input.ICommand Command(FenleLix.ViewModels.TreeViewModels.ParameterCatalogueViewModel tree, string catalogue, string title) =>
                tree.Children.OfType<FenleLix.ViewModels.TreeViewModels.ParameterCatalogueViewModel>().Single(c => c.Name == catalogue)
                    .ContextCommand.OfType<FenleLix.Frameworks.ViewModels.TreeContextCommand>().Single(c => c.Title == title).Command;
        }
    }
}
