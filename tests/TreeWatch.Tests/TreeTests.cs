/*
 * Drives the tree plug-in's view model with devices built by Host, whose parameters are read and
 * written over Modbus TCP against servers on loopback. It checks the rows that are shown, how two
 * devices merge, the edit converters, when writing is offered, the messages sent by key gestures
 * and the service lookup the configurer relies on. Most tests start their own server with chosen
 * holding registers, build a Device, turn its catalogue into an ITreeNode through the shared
 * Factory and hand the roots to a fresh TreeViewModel. The static constructor sends an empty
 * device selection before any test runs. The key-gesture test registers handlers on the static
 * messenger and removes them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using FenleLix.Factories;
using FenleLix.InfrastructureLayer.Details.Factories;
using FenleLix.Messages;
using FenleLix.ViewModels;
using FenleLix.ViewModels.ClipboardViewModels;
using FenleLix.ViewModels.ExpandCollapseTreeNodesViewModels;
using FenleLix.ViewModels.ReadWriteTreeNodesViewModels;
using Jalmenex.GraphicsUtility.Services;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;
using PluginsCommonAccessLibrary.Messages;
using TreeViewModule.DevExpressControls.Converters;
using TreeViewModule.DevExpressControls.TreeStructures;
using TreeViewModule.DevExpressControls.ViewModels;
using Xunit;

namespace TreeWatch.Tests
{
    public class TreeTests
    {
        /// <summary>
        /// Single throws if no parameter, or more than one, has the name, so parameter names in
        /// Host's device must be unique.
        /// </summary>
        private static Parameter Get(Device device, string name) => device.AllDeviceParameters.Single(p => p.Name == name);

        /// <summary>
        /// The tree module's model, as TreeModule.CreateView hands it to its view.
        /// </summary>
        private static TreeViewModel NewTreeViewModel() => new TreeViewModel(new TreeMerger(), new TreeViewModelFactory());

        /// <summary>
        /// The configurer's tree factory as MainWindowViewModel's Model setter makes it (its parent
        /// view model, the main window's, is left out).
        /// </summary>
        private static readonly TreeViewModelsFactory Factory = new TreeViewModelsFactory(new TypableValueFactory(), null,
            ClipboardViewModel.Create(null, new DevicePasteHelperFactory()), ReadWriteTreeNodesViewModel.Create(null),
            ExpandCollapseTreeNodesViewModel.Create(null), null, new GraphicsUtilityCommunicationService());

        // Its read/write view model, registered for the tree's key gestures, acts on the main
        // window's selection of devices, which is empty here (the test's host reads and writes).
        static TreeTests() => Messenger.Default.Send(new DeviceSelectionChangedMessage(new DeviceViewModel[0]));

        /// <summary>
        /// Every test that shows rows passes the root ITreeNode built here to ShowRootTreeNodes,
        /// one root per device.
        /// </summary>
        private static ITreeNode Tree(Device device) => Factory.ConstructTree(device.RootParameterCatalogue, device);

        /// <summary>
        /// Returns null for a top-level row, so concatenating it gives expected strings such as
        /// "Network/", which have nothing after the slash.
        /// </summary>
        private static string Parent(IEnumerable<TreeNodeViewModel> rows, TreeNodeViewModel row) =>
            rows.FirstOrDefault(other => other.Id == row.ParentId)?.Name;

        [Fact]
        public void CollapseExpandAndReadBeforeAnySelectionDoNothing()
        {
            // Made after the selection message above, so they have had none.
            var expandCollapse = ExpandCollapseTreeNodesViewModel.Create(null);
            // The test passes if both actions, and the read below, return without throwing while
            // nothing is selected.
            expandCollapse.CollapseAllNodesAction();
            expandCollapse.ExpandAllNodesAction();
            ReadWriteTreeNodesViewModel.Create(null).ReadParameterAction(null);
        }

        [Fact]
        public void BothPluginsAreExportedFromTheConfigurersPluginsFolder()
        {
            // The name of the output folder's parent is taken as the build configuration and
            // reused in the plug-in path below.
            var configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;
            var plugins = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"../../../../../013_FenleLix/bin/{configuration}/net48/Plugins");
            // The configurer's Bootstrapper puts this folder in a DirectoryCatalog; under Mono that
            // catalogue fails on the views' WPF types, so each plug-in's module type is catalogued.
            var exported = new List<string>();
            foreach (var file in Directory.GetFiles(plugins, "*.dll"))
            {
                var assembly = System.Reflection.Assembly.LoadFrom(file);
                // Each DLL is searched for the tree module type first and then for the watch
                // plug-in type.
                var module = assembly.GetType("TreeViewModule.DevExpressControls.TreeModule") ?? assembly.GetType("WatchModule.DevExpressControls.WatchPlugin");
                var container = new CompositionContainer(new TypeCatalog(module));
                // Collects the contract name of every export from every catalogued part, so any
                // extra export, or a plug-in missing from the folder, changes the list.
                exported.AddRange(container.Catalog.Parts.SelectMany(part => part.ExportDefinitions).Select(export => export.ContractName));
            }

            // Sorting makes the result independent of the order in which Directory.GetFiles
            // returns the DLLs.
            Assert.Equal(new[] { "PluginsCommonAccessLibrary.ITreeViewModule", "WatchCommonAccessLibrary.IWatchModule" }, exported.OrderBy(name => name));
        }

        [Fact]
        public async Task ShowsOneDevicesTreeReadFromTheDevice()
        {
            // Using Host's mapping, registers 10 to 13 give Setpoint 120, Mode 1, Address 5 and
            // Extra 9.
            var (standIn, port) = Host.StartStandIn((10, 120), (11, 1), (12, 5), (13, 9));
            using (standIn)
            {
                var device = Host.NewDevice(standIn, port);
                // The values are read before the tree is built, so the rows show device values and
                // not the parameters' initial 0.
                await device.ReadParameters();
                var viewModel = NewTreeViewModel();

                viewModel.ShowRootTreeNodes(new[] { Tree(device) }, false);

                var rows = viewModel.Nodes;
                // The rows are flat and each is linked to its parent by ParentId. Network and its
                // parameters come before the root catalogue's own Setpoint and Mode, Unit sits
                // under Setpoint, and the root catalogue has no row of its own.
                Assert.Equal(new[] { "Network/", "Address/Network", "Extra/Network", "Setpoint/", "Unit/Setpoint", "Mode/" },
                             rows.Select(row => row.Name + "/" + Parent(rows, row)));
                var setpoint = (TreeNodeParameterViewModel)rows.Single(row => row.Name == "Setpoint");
                Assert.Equal(new NumericValue<ulong>(120), setpoint.Value);
                Assert.Equal("UnsignedTemplate", setpoint.DataTemplate);
                // A parameter row keeps the tree nodes it stands for; with one device there is a
                // single node, whose Guid is the parameter's Id.
                Assert.Equal(Get(device, "Setpoint").Id, setpoint.Nodes.Single().Guid);
                Assert.Equal("C", setpoint.Attributes["Unit"].Value.ModelValue);
                Assert.IsType<TreeNodeViewModel>(rows.Single(row => row.Name == "Network"));
                // With a single device the Unit attribute row is hidden, but the two-device test
                // expects it to be visible.
                Assert.False(rows.Single(row => row.Name == "Unit").IsVisible);
                Assert.True(setpoint.IsVisible && setpoint.IsEnabled);
                Assert.Equal(new[] { "Unit" }, viewModel.AttributeNames);
            }
        }

        [Fact]
        public async Task MergesTwoDevicesSideBySideAndAnEditReachesBoth()
        {
            var (first, firstPort) = Host.StartStandIn((10, 120), (11, 1), (12, 5), (13, 9));
            // This server has no register 13 and holds Mode 2 instead of 1, and its device is
            // built without Extra.
            var (second, secondPort) = Host.StartStandIn((10, 120), (11, 2), (12, 5));
            using (first)
            using (second)
            {
                var one = Host.NewDevice(first, firstPort);
                var two = Host.NewDevice(second, secondPort, withExtra: false);
                await one.ReadParameters();
                await two.ReadParameters();
                var viewModel = NewTreeViewModel();

                viewModel.ShowRootTreeNodes(new[] { Tree(one), Tree(two) });

                var rows = viewModel.Nodes;
                // Only rows present in both trees remain, so Extra, which only the first device
                // has, is dropped.
                Assert.Equal(new[] { "Network/", "Address/Network", "Setpoint/", "Unit/Setpoint", "Mode/" },
                             rows.Select(row => row.Name + "/" + Parent(rows, row)));
                var setpoint = (TreeNodeParameterViewModel)rows.Single(row => row.Name == "Setpoint");
                // The merged Setpoint row holds one node per device, in the order the roots were
                // passed.
                Assert.Equal(new object[] { Get(one, "Setpoint").Id, Get(two, "Setpoint").Id }, setpoint.Nodes.Select(node => node.Guid));
                Assert.Equal(new NumericValue<ulong>(120), setpoint.Value);
                var mode = (TreeNodeParameterViewModel)rows.Single(row => row.Name == "Mode");
                // Mode is 1 on one device and 2 on the other, so the merged row shows NullValue;
                // Setpoint is 120 on both and shows 120.
                Assert.Equal(new NumericValue<ulong>(1).NullValue, mode.Value);
                Assert.True(rows.Single(row => row.Name == "Unit").IsVisible);

                var address = (TreeNodeParameterViewModel)rows.Single(row => row.Name == "Address");
                // The text "7" is converted the way the editor would convert it, and assigning it
                // to the merged row sets Address on both devices before each one writes.
                address.Value = new UlongConverter().ConvertBack("7", typeof(object), null, CultureInfo.InvariantCulture) as ITypableValue;
                await one.WriteParameters();
                await two.WriteParameters();

                // Register 12 on each server now holds 7, which shows that the edit to the single
                // merged row reached both devices.
                Assert.Equal(7, first.Value("holding", 12));
                Assert.Equal(7, second.Value("holding", 12));
                Assert.Equal(new NumericValue<ulong>(7), address.Value);
            }
        }

        [Fact]
        public async Task ConvertersTurnEditedTextIntoTypedValuesAndRefuseTextTheTypeCannotTake()
        {
            var culture = CultureInfo.InvariantCulture;
            // Calls ConvertBack the way a binding would, with the culture fixed to invariant.
            object Back<T>(T converter, object text) where T : Jalmenex.UI.Framework.Converters.BaseMarkupCoverter<T>, new() =>
                converter.ConvertBack(text, typeof(object), null, culture);

            Assert.Equal(new NumericValue<long>(-42), Back(new LongConverter(), "-42"));
            Assert.Throws<FormatException>(() => Back(new LongConverter(), "4x"));
            Assert.Equal(new NumericValue<ulong>(4096), Back(new UlongConverter(), "4096"));
            // For the unsigned converter, "-1" gives 0 instead of an exception, while "12a" throws
            // FormatException.
            Assert.Equal(new NumericValue<ulong>(0), Back(new UlongConverter(), "-1"));
            Assert.Throws<FormatException>(() => Back(new UlongConverter(), "12a"));
            // The value is shown in hex, so 4096 appears as "1000", and "FF" parses back to 255.
            Assert.Equal("1000", new HexConverter().Convert(new NumericValue<ulong>(4096), typeof(string), null, culture));
            Assert.Equal(new NumericValue<ulong>(255), Back(new HexConverter(), "FF"));
            Assert.Throws<FormatException>(() => Back(new HexConverter(), "zz"));
            Assert.Equal(new IpValue(IPAddress.Parse("10.0.0.1")), Back(new IpConverter(), "10.0.0.1"));
            // An octet above 255 gives IPAddress.None instead of throwing.
            Assert.Equal(new IpValue(IPAddress.None), Back(new IpConverter(), "10.0.0.300"));
            var span = new NumericValue<TimeSpan>(new TimeSpan(26, 30, 5));
            // Hours beyond a day stay in the hours field: 26 h 30 min 5 s is shown as "26:30:05"
            // and parses back to the same span.
            Assert.Equal("26:30:05", new TimeSpanConverter().Convert(span, typeof(string), null, culture));
            Assert.Equal(span, Back(new TimeSpanConverter(), "26:30:05"));
            // Time text that cannot be parsed gives TimeSpan.Zero instead of throwing.
            Assert.Equal(new NumericValue<TimeSpan>(TimeSpan.Zero), Back(new TimeSpanConverter(), "1:x:0"));
            // Twelve digits are grouped as 2, 3, 3, 2 and 2 with brackets and dashes, and
            // ConvertBack removes the formatting again.
            Assert.Equal("12(345)678-90-12", new PhoneStringConverter().Convert(new StringValue("123456789012"), typeof(string), null, culture));
            Assert.Equal(new StringValue("123456789012"), Back(new PhoneStringConverter(), "12(345)678-90-12"));
            // NumericValue values can be ordered, so OrderBy sorts 3, 1, 2 into 1, 2, 3 by their
            // underlying values.
            Assert.Equal(new[] { 1UL, 2UL, 3UL }, new[] { new NumericValue<ulong>(3), new NumericValue<ulong>(1), new NumericValue<ulong>(2) }
                .OrderBy(value => value).Select(value => value.ModelTypeValue));

            // A value the type takes but the parameter's range does not is refused by the device model.
            var (standIn, port) = Host.StartStandIn((10, 120));
            using (standIn)
            {
                var device = Host.NewDevice(standIn, port);
                var viewModel = NewTreeViewModel();
                // Nothing is read here; the row edit below goes straight into the device model.
                viewModel.ShowRootTreeNodes(new[] { Tree(device) });
                var setpoint = (TreeNodeParameterViewModel)viewModel.Nodes.Single(row => row.Name == "Setpoint");

                // 900 fits a ulong but lies outside Setpoint's validator range of 0 to 500.
                setpoint.Value = (ITypableValue)Back(new UlongConverter(), "900");

                Assert.True(Get(device, "Setpoint").IsValueError);
                Assert.Equal(Statuses.Error, setpoint.Status);
                Assert.False(string.IsNullOrEmpty(setpoint.Error));
                // Writing throws ParameterErrorValueException, and register 10 still holds 120, so
                // the value outside the range never reaches the server.
                await Assert.ThrowsAsync<ParameterErrorValueException>(() => device.WriteParameters());
                Assert.Equal(120, standIn.Value("holding", 10));
            }
        }

        [Fact]
        public void WriteIsOfferedForAChangedParameterAndItsFoldersOnlyWhenTheParameterIsNotReadOnly()
        {
            // No server and port 0: this test only checks which write commands are available, and
            // it never communicates.
            var device = Host.NewDevice(null, 0);
            var network = device.RootParameterCatalogue.SubCatalogues.Single();
            // Serial has read-only access and uses Mode's communication parameters; the value 5 is
            // set below so that it has a change to write.
            var serial = new Parameter("Serial", "Serial", new[] { 0 }, AccessRights.Read, ElementType.Unsigned, new Configurer.CommonObjects.ConfigurationClasses.Attribute[0],
                new Configurer.CommonObjects.Interfaces.IOption[0], Get(device, "Mode").CommunicationParameters, 0UL, network);
            network.Parameters.Add(serial);
            device.IsDeviceOnline = true;
            serial.Value = 5UL;
            var root = Tree(device);
            var folder = root.Children.Single(node => node.Name == "Network");
            // Finds the write entry in the node's context commands by its localized title and asks
            // whether its command can run.
            bool CanWrite(ITreeNode node) =>
                node.ContextCommand.Single(command => command.Title == FenleLix.Localization.Properties.Resources.WriteDataTxt).Command.CanExecute(null);

            // Only the read-only Serial has a changed value, so neither Serial, nor its folder,
            // nor the root offers writing.
            Assert.Equal((false, false, false), (CanWrite(folder.Children.Single(node => node.Name == "Serial")), CanWrite(folder), CanWrite(root)));
            Get(device, "Address").Value = 7UL;
            // Once Address changes, writing is offered on Address and on each folder above it.
            Assert.Equal((true, true, true), (CanWrite(folder.Children.Single(node => node.Name == "Address")), CanWrite(folder), CanWrite(root)));
        }

        [Fact]
        public async Task KeyGesturesSendTheSelectedNodesToTheHostWhichReadsAndWritesTheDevice()
        {
            var (standIn, port) = Host.StartStandIn((10, 120), (11, 1), (12, 5), (13, 9));
            using (standIn)
            {
                var device = Host.NewDevice(standIn, port);
                var viewModel = NewTreeViewModel();
                viewModel.ShowRootTreeNodes(new[] { Tree(device) });
                var rows = viewModel.Nodes;
                // The selection mixes a parameter row, a catalogue row and an attribute row, so
                // the expected messages show how each kind is sent.
                var selected = new[] { rows.Single(row => row.Name == "Setpoint"), rows.Single(row => row.Name == "Network"), rows.Single(row => row.Name == "Unit") };
                var received = new List<object>();
                var recipient = new object();
                // The configurer's ReadWriteTreeNodesViewModel finds the parameters by these guids.
                List<Parameter> ByGuid(IOperateTreeNodeMessage message) =>
                    message.ItemsGuids.Select(guid => device.AllDeviceParameters.First(parameter => parameter.Id.Equals(guid))).ToList();
                // The handler reads or writes synchronously through Wait, so the assertions after
                // each Execute already see the result.
                Messenger.Default.Register<ReadTreeNodeParametersMessage>(recipient, message => { received.Add(message); device.ReadParameters(ByGuid(message)).Wait(); });
                Messenger.Default.Register<WriteTreeNodeParametersMessage>(recipient, message => { received.Add(message); device.WriteParameters(ByGuid(message)).Wait(); });
                // Catalogue reads, copies and pastes are only recorded, not carried out.
                Messenger.Default.Register<ReadTreeNodeCatalogsMessage>(recipient, received.Add);
                Messenger.Default.Register<CopyTreeNodeParametersMessage>(recipient, received.Add);
                Messenger.Default.Register<PasteTreeNodeCatalogsMessage>(recipient, received.Add);
                try
                {
                    // According to the expected list, the read sends a parameter message for
                    // Setpoint and a catalogue message for Network, and the Unit row sends
                    // nothing.
                    viewModel.ReadCommand.Execute(selected);
                    Assert.Equal(120UL, Get(device, "Setpoint").Value);
                    // Mode is neither selected nor inside Network, so the read leaves it at its
                    // initial 0.
                    Assert.Equal(0UL, Get(device, "Mode").Value);

                    Get(device, "Setpoint").Value = 300UL;
                    viewModel.WriteCommand.Execute(selected);
                    // Register 10 holding 300 shows that the write message carried Setpoint and
                    // that the handler wrote it to the device.
                    Assert.Equal(300, standIn.Value("holding", 10));

                    viewModel.CopyCommand.Execute(selected);
                    // According to the expected list, the copy sends only Setpoint's parameter
                    // message and the paste only Network's catalogue message.
                    viewModel.PasteCommand.Execute(selected);
                }
                finally
                {
                    // Handlers bound to this device must not outlive the test, because the
                    // messenger is static and shared with the other tests.
                    Messenger.Default.Unregister(recipient);
                }

                var network = device.RootParameterCatalogue.SubCatalogues.Single().Id;
                var setpointId = Get(device, "Setpoint").Id;
                // Each message type name is cut down to its verb and paired with its guids, so
                // exactly these five messages must arrive in this order.
                Assert.Equal(new[] { "Read:" + setpointId, "Read:" + network, "Write:" + setpointId, "Copy:" + setpointId, "Paste:" + network },
                             received.Cast<BaseOperateTreeNodeMessage>().Select(message =>
                                 message.GetType().Name.Replace("TreeNodeParametersMessage", "").Replace("TreeNodeCatalogsMessage", "") + ":" + string.Join(",", message.ItemsGuids)));
            }
        }

        [Fact]
        public void ExpandCollapseServiceOfTheViewIsWhereTheHostLooksForIt()
        {
            var viewModel = NewTreeViewModel();
            var service = new RecordingExpandCollapse();

            // The grid's ExpandCollapseService (a ServiceBase) registers itself in its data
            // context's ISupportServices container; the configurer asks GetServiceContainer().
            ((ISupportServices)viewModel).ServiceContainer.RegisterService(service);
            // The service found through GetServiceContainer must be the one registered through the
            // ISupportServices container.
            viewModel.GetServiceContainer().GetService<IExpandCollapseService>().ExpandAllNodes();
            viewModel.GetServiceContainer().GetService<IExpandCollapseService>().CollapseAllNodes();

            Assert.Equal(new[] { "expand", "collapse" }, service.Calls);
        }

        /// <summary>
        /// Records each call in Calls so the test can check which calls arrived and in what order.
        /// </summary>
        private sealed class RecordingExpandCollapse : IExpandCollapseService
        {
            public List<string> Calls { get; } = new List<string>();
            public void ExpandAllNodes() => Calls.Add("expand");
            public void CollapseAllNodes() => Calls.Add("collapse");
        }
    }
}
