using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using FenleLix.ApplicationLayer.Analytics;
using FenleLix.InfrastructureLayer.Details.Analytics;
using FenleLix.Models;
using FenleLix.ViewModels;

// The connection pool, the settings and the Messenger are process-wide: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ConfigurerProjects.Tests
{
    /// <summary>
    /// The configurer as App and MainWindowView start it, less the WPF window: the Bootstrapper's
    /// catalogue and container over the exe folder, the main view model made by ViewModelSource and
    /// composed from that container.
    /// </summary>
    internal sealed class Configurer
    {
        private static readonly object Started = Start();

        public static string ExeFolder { get; private set; }

        private static object Start()
        {
            var output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var root = output;
            while (!File.Exists(Path.Combine(root.FullName, "FenleLix.slnx")))
                root = root.Parent;
            ExeFolder = Path.Combine(root.FullName, "013_FenleLix", "bin", output.Parent.Name, output.Name);
            // App.Main makes the App, which is Application.Current (its dispatcher the UI thread's).
            new FenleLix.App();
            // App.OnStartup: the exe folder is the current directory, analytics are set up.
            Directory.SetCurrentDirectory(ExeFolder);
            AnalyticsFacade.Initialize(new YandexAnalytics());
            // The firmware check after a project loads asks the feed (033's setting, a fixed address by
            // default) about the project's devices: here it is an empty folder of this machine.
            var feed = Path.Combine(Path.GetTempPath(), "ConfigurerProjects.Feed");
            Directory.CreateDirectory(feed);
            Jalmenex.Configuration.Properties.Settings.Default.FirmwarePackageRepositoryAddress = feed;
            return null;
        }

        /// <param name="serialPlugins">Serial-line plug-ins (files in Communications) to add after all.</param>
        public Configurer(params string[] serialPlugins)
        {
            // Bootstrapper.ConfigureAggregateCatalog, less the serial-line plug-ins (022, 034), which
            // a test adds where it needs them: the add-devices dialog lists every plug-in's channels,
            // theirs this machine's serial ports (through the System.Management stand-in beside the tests).
            var folder = Path.Combine(ExeFolder, Jalmenex.Configuration.Default.CommunicationFolderPath);
            var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(MainApplicationModel).Assembly),
                new DirectoryCatalog(Path.Combine(ExeFolder, Jalmenex.Configuration.Default.PluginFolderPath)),
                new DirectoryCatalog(folder, "MxCommunicationTcp.dll"), new DirectoryCatalog(folder, "MxCommunicationHdd.dll"),
                new DirectoryCatalog(folder, "OfflineCommunication.dll"));
            foreach (var plugin in serialPlugins)
                catalog.Catalogs.Add(new DirectoryCatalog(folder, plugin));
            Container = new CompositionContainer(catalog);
            AttributedModelServices.ComposeExportedValue(Container, Container);
            // The user's choice to look for firmware of the project's devices only: the start then
            // leaves the firmware feed (a fixed address in 017) alone; its address is the firmware job's.
            UserSettings["IsNeedToShowProjectDevicesOnly"] = true;
            // MainWindowView's constructor.
            ViewModel = ViewModelSource.Create(() => new MainWindowViewModel());
            AttributedModelServices.ComposeParts(Container, ViewModel);
            Services.RegisterService(User);
            foreach (var name in new[] {"AutoSizeDialogService", "AddDevicesDialogService", "ReplaceComDialogService", "SettingsDialogService", "DeviceUserNameService"})
                Services.RegisterService(name, new User.Dialog(User));
        }

        public User User { get; } = new User();

        /// <summary>013's user settings (internal, as the designer makes them).</summary>
        public static System.Configuration.ApplicationSettingsBase UserSettings =>
            (System.Configuration.ApplicationSettingsBase) typeof(MainApplicationModel).Assembly
                .GetType("FenleLix.Properties.Settings").GetProperty("Default").GetValue(null);

        public CompositionContainer Container { get; }

        public MainWindowViewModel ViewModel { get; }

        public MainApplicationModel Model => ViewModel.Model;

        public IServiceContainer Services => ((ISupportServices) ViewModel).ServiceContainer;
    }
}
