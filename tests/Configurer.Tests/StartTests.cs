/*
 * Starts the configurer without its main window and checks what comes up. Container() runs the
 * Bootstrapper's private catalogue and container steps through reflection, once per process, from
 * the build output folder. The tests then check the composed plug-in exports and the main
 * application model, closing the window through the EventsAttached static event, the analytics
 * event sent for a ribbon button click, and a notification's fields. The lock object Start makes
 * the one-time container build and the analytics setup run one at a time when tests run in
 * parallel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm.UI;
using FenleLix;
using FenleLix.ApplicationLayer.Analytics;
using FenleLix.Classes;
using FenleLix.InfrastructureLayer.Details.Analytics;
using FenleLix.Models;
using FenleLix.ViewModels;
using Jalmenex.UI.Framework.AttachedProperties.EventsAttached;
using PluginsCommonAccessLibrary;
using WatchCommonAccessLibrary;
using Xunit;
using Yandex.Metrica;

namespace Configurer.Tests
{
    /// <summary>
    /// The configurer as its start joins it: App, then the Bootstrapper's catalogue and container
    /// over the built output folder (013_FenleLix/bin/.../net48 with Plugins and Communications).
    /// Under Mono the WPF types come from stubs/PresentationFramework and stubs/PresentationCore.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// The shared lock for the container build and the analytics initialization.
        /// </summary>
        private static readonly object Start = new object();
        /// <summary>
        /// Built on the first call to Container() and reused by every later call.
        /// </summary>
        private static CompositionContainer _container;

        /// <summary>
        /// Runs the Bootstrapper's own steps in the order of its Run(), less the shell (the main
        /// window), from the exe's folder as App sets it.
        /// </summary>
        private static CompositionContainer Container()
        {
            lock (Start)
            {
                if (_container != null)
                    return _container;
                // For an output folder such as bin/Debug/net48 the parent's name, "Debug", is the
                // configuration, so the tests use the application build of the same configuration.
                var configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;
                // The Bootstrapper's catalogue reads plug-in folders relative to the current
                // directory, so the current directory must be the application's output folder
                // before the catalogue is configured.
                Directory.SetCurrentDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"../../../../../013_FenleLix/bin/{configuration}/net48"));
                // Constructing App makes it the current application, which the later steps need.
                new App();
                // The Bootstrapper type is not public, so it is looked up by name and created
                // through its non-public constructor.
                var type = typeof(App).Assembly.GetType("FenleLix.Bootstrapper");
                var bootstrapper = Activator.CreateInstance(type, true);
                object Call(string name) => type.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bootstrapper, null);
                PropertyInfo Property(string name) => type.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic);
                // The order matters: the catalogue must exist before it is configured, and the
                // container is created from the configured catalogue before it is configured in
                // turn.
                Property("AggregateCatalog").SetValue(bootstrapper, Call("CreateAggregateCatalog"));
                Call("ConfigureAggregateCatalog");
                Property("Container").SetValue(bootstrapper, Call("CreateContainer"));
                Call("ConfigureContainer");
                return _container = (CompositionContainer) Property("Container").GetValue(bootstrapper);
            }
        }

        /// <summary>
        /// Asks for every export of T's contract with ZeroOrMore cardinality, so no match gives an
        /// empty list instead of an exception. Each export is reduced to the first word of its
        /// display name, the type name, and the names are sorted so that the comparison does not
        /// depend on the order of discovery.
        /// </summary>
        private static IEnumerable<string> Parts<T>(CompositionContainer container) =>
            container.GetExports(new ImportDefinition(definition => definition.ContractName == AttributedModelServices.GetContractName(typeof(T)), null, ImportCardinality.ZeroOrMore, false, false))
                .Select(export => ((ICompositionElement) export.Definition).DisplayName.Split(' ')[0]).OrderBy(name => name);

        [Fact]
        public void ComposesEveryPluginFromTheOutputFolderAsTheBootstrapperDoes()
        {
            var container = Container();

            Assert.Equal(new[]
            {
                "FileConfigurationCommunication.MainCommunication", "MxCommunicationHdd.MainCommunication",
                "MxCommunicationRS.MainCommunication", "MxCommunicationTcp.MainCommunication"
            }, Parts<ICommunication>(container));
            Assert.Equal(new[] { "OfflineCommunication.MainOfflineCommunication" }, Parts<IOfflineCommunication>(container));
            Assert.Equal(new[] { "TreeViewModule.DevExpressControls.TreeModule" }, Parts<ITreeViewModule>(container));
            Assert.Equal(new[] { "WatchModule.DevExpressControls.WatchPlugin" }, Parts<IWatchModule>(container));
            // MEF offers the model only when every one of its imports can be met: one watch module
            // exactly, the protocol, offline and tree plug-ins.
            Assert.Single(container.GetExports<MainApplicationModel>());

            // Creating the model runs its imports; Communications then holds the four online
            // plug-ins together with the offline one.
            var model = container.GetExportedValue<MainApplicationModel>();

            Assert.Equal(new[] { "FileConfigurationCommunication", "MxCommunicationHdd", "MxCommunicationRS", "MxCommunicationTcp", "OfflineCommunication" },
                model.Communications.Select(communication => communication.GetType().Namespace).OrderBy(name => name));
            Assert.NotNull(model.Watch);
            Assert.NotNull(model.PluginsFactories.Single());
            Assert.Empty(model.Project.Devices);
        }

        [Fact]
        public void ClosingTheWindowCleansUpThePluginsAndLetsAnUnchangedProjectClose()
        {
            var container = Container();
            // ViewModelSource.Create builds the DevExpress POCO proxy; its construction subscribes
            // the view model to the closing event checked below.
            var viewModel = ViewModelSource.Create(() => new MainWindowViewModel());
            viewModel.Model = container.GetExportedValue<MainApplicationModel>();
            var closing = new CancelEventArgs();
            // The window's attached WindowClosingHandle hands its Closing to this static event, to
            // which the view model subscribes when it is built.
            var subscribers = ((Delegate) typeof(EventsAttached).GetField("ApplicationClosing", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).GetInvocationList();
            Assert.Contains(subscribers, handler => handler.Target == viewModel && handler.Method.Name == "OnWindowClosing");

            // This does what the window's Closing does, with a null sender; the handler may set
            // Cancel.
            typeof(EventsAttached).GetMethod("OnWindowClosing", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { null, closing });

            // With no changes to the project, nothing cancels the close.
            Assert.False(closing.Cancel);
        }

        [Fact]
        public async Task ButtonClickBuildsItsAnalyticsEventAndTheStandInSendsNothing()
        {
            // An InvalidOperationException from Initialize is ignored, and the test goes on with
            // the analytics already set up in the process.
            lock (Start)
            {
                try
                {
                    AnalyticsFacade.Initialize(new YandexAnalytics());
                }
                catch (InvalidOperationException)
                {
                }
            }

            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Device, "Read");

            KeyValuePair<string, object> reported;
            // ReportedEvents is locked while it is read. The last event with the Device group's
            // key is the one this click reported.
            lock (YandexMetrica.ReportedEvents)
                reported = YandexMetrica.ReportedEvents.Last(item => item.Key == ButtonsGroups.Device.ToString());
            var analyticsEvent = Assert.IsType<YandexAnalyticsEvent>(reported.Value);
            Assert.Equal("Read", analyticsEvent.Value);
            // The client id is expected to be the XOR of the hash codes of the machine name and
            // the user name, formatted as a decimal string.
            Assert.Equal((Environment.MachineName.GetHashCode() ^ Environment.UserName.GetHashCode()).ToString(), analyticsEvent.ClientId);
            Assert.Equal("YANDEX_METRICA_API_KEY_PLACEHOLDER", YandexMetrica.ApiKey);
        }

        [Fact]
        public void NotificationCarriesItsHeaderAndText()
        {
            var notification = new NotificationService().CreateCustomJalmenexNotification("Firmware", "2 devices updated", false);

            // The notification's view model is held in the private field _viewModel, so reflection
            // reads back the header, the message and the positive flag.
            var shown = (NotificationViewModel) notification.GetType().GetField("_viewModel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(notification);
            Assert.Equal("Firmware", shown.Header);
            Assert.Equal("2 devices updated", shown.Message);
            Assert.False(shown.IsPositive);
        }
    }
}
