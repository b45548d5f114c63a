using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using FenleLix.Models;
using FenleLix.ViewModels;
using Jalmenex.Configuration;

// The configuration folders are process-wide settings and the connection pool is static.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Firmware.Tests
{
    /// <summary>
    /// The configurer's main view model as the program makes it, its folders and feed pointed at a
    /// folder of this test run, and the plug-ins found by MEF in its Communications folder. What its
    /// main window would register for it (notifications, dialogs) is recorded by <see cref="Ui"/>.
    /// The model is the program's MainApplicationModel joined as its constructor joins it, less the
    /// watch module (a WPF plug-in); the protocol plug-ins are the Mx TCP, file-configuration and
    /// offline ones.
    /// </summary>
    internal sealed class Configurer
    {
        public static readonly string Root = Path.Combine("/tmp/Firmware.Tests", Guid.NewGuid().ToString("N"));

        static Configurer()
        {
            Directory.CreateDirectory(Path.Combine(Root, "Feed"));
            Jalmenex.Configuration.Properties.Settings.Default.FirmwarePackageRepositoryAddress = Path.Combine(Root, "Feed");
            Point(nameof(Default.AutoDetectionDevicesConfigurationPath), "Configurations/AutoDetection");
            Point(nameof(Default.ModbusDevicesConfigurationPath), "Configurations/Modbus");
            Point(nameof(Default.JalmenexDevicesConfigurationPath), "Configurations/Jalmenex");
            Point(nameof(Default.HartDevicesConfigurationPath), "Configurations/Hart");
            Point(nameof(Default.AutoDetectionFirmwareFilesPath), "Firmware/AutoDetection");
            Point(nameof(Default.JalmenexFirmwareFilesPath), "Firmware/Jalmenex");
            // As App's start does (its analytics stand-in sends nothing).
            new FenleLix.App();
            FenleLix.ApplicationLayer.Analytics.AnalyticsFacade.Initialize(new FenleLix.InfrastructureLayer.Details.Analytics.YandexAnalytics());
        }

        private static void Point(string field, string folder)
        {
            var path = Path.Combine(Root, folder);
            Directory.CreateDirectory(path);
            typeof(Default).GetField(field).SetValue(null, path);
        }

        public static string Feed => Default.FirmwarePackageRepositoryAddress;

        /// <summary>A user setting of the configurer (Properties.Settings).</summary>
        public static void Setting(string name, object value)
        {
            var settings = typeof(MainWindowViewModel).Assembly.GetType("FenleLix.Properties.Settings");
            var current = settings.GetProperty("Default").GetValue(null);
            settings.GetProperty(name).SetValue(current, value);
        }

        public Configurer(params Device[] devices)
        {
            Main = ViewModelSource.Create(() => new MainWindowViewModel());
            ((ISupportServices) Main).ServiceContainer.RegisterService(Ui);
            ((ISupportServices) Main).ServiceContainer.RegisterService(new OpenFile(Ui));
            foreach (var key in new[] {"FirmwareDownloadDialogService", "FirmwareUpdateDialogService"})
                ((ISupportServices) Main).ServiceContainer.RegisterService(key, new Dialog(Ui));

            var model = (MainApplicationModel) FormatterServices.GetUninitializedObject(typeof(MainApplicationModel));
            Set(model, "_communications", Communications().ToList());
            Set(model, "_project", new Project());
            model.Project.AddDevices(devices);
            Set(Main, "_project", model.Project);
            Set(Main, "_model", model);
            // As the Model setter joins them: the watch panel's view model (its watch module is the
            // WPF plug-in left out) and the device list rebuilt when the project's devices change.
            Set(Main, "_watchViewModel", ViewModelSource.Create(() => new WatchViewModel(model.Watch, null)));
            model.Project.DevicesChanged += (sender, args) => ShowDevices();
            ShowDevices();
        }

        public MainWindowViewModel Main { get; }

        public Ui Ui { get; } = new Ui();

        public IEnumerable<ICommunication> Plugins => Main.Model.Communications;

        /// <summary>
        /// The project's devices as the main view model shows them (ConvertDevicesToViewModel, less
        /// the device's parameter tree view, a WPF view of the tree plug-in, and so without the context
        /// menu built with it).
        /// </summary>
        private void ShowDevices()
        {
            var viewModels = Main.Model.Project.Devices.Select(device => ViewModelSource.Create(() => new DeviceViewModel(device))).ToList();
            foreach (var viewModel in viewModels)
            {
                ((ISupportParentViewModel) viewModel).ParentViewModel = Main;
                viewModel.DeviceContextMenu = new List<List<MenuButtonViewModel>>();
            }
            typeof(MainWindowViewModel).GetProperty(nameof(MainWindowViewModel.DevicesWithoutGroup))
                .SetValue(Main, new System.Collections.ObjectModel.ObservableCollection<DeviceViewModel>(viewModels));
        }

        private static IEnumerable<ICommunication> Communications()
        {
            var output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var folder = output;
            while (!File.Exists(Path.Combine(folder.FullName, "FenleLix.slnx")))
                folder = folder.Parent;
            var communications = Path.Combine(folder.FullName, "013_FenleLix", "bin", output.Parent.Name, output.Name, Default.CommunicationFolderPath);
            var container = new CompositionContainer(new AggregateCatalog(
                new DirectoryCatalog(communications, "MxCommunicationTcp.dll"), new DirectoryCatalog(communications, "FileConfigurationCommunication.dll"),
                new DirectoryCatalog(communications, "OfflineCommunication.dll")));
            return container.GetExportedValues<ICommunication>().Concat(container.GetExportedValues<IOfflineCommunication>());
        }

        public static void Set(object target, string field, object value)
        {
            var type = target.GetType();
            FieldInfo info;
            while ((info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance)) == null)
                type = type.BaseType;
            info.SetValue(target, value);
        }

        public static async Task Until(Func<bool> condition, int seconds = 20)
        {
            for (var i = 0; i < seconds * 10 && !condition(); i++)
                await Task.Delay(100);
        }
    }

    /// <summary>
    /// The program's UI thread: what a view starts there (the wizard's steps) goes on there after
    /// each await, one piece at a time, as on WPF's dispatcher.
    /// </summary>
    internal sealed class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public static Task<T> Run<T>(Func<Task<T>> job)
        {
            var context = new UiThread();
            var result = new TaskCompletionSource<T>();
            new Thread(() =>
            {
                SetSynchronizationContext(context);
                context.Post(async _ =>
                {
                    try { result.SetResult(await job()); }
                    catch (Exception e) { result.SetException(e); }
                }, null);
                while (!result.Task.IsCompleted)
                    if (context._queue.TryTake(out var action, 100))
                        action();
            }) {IsBackground = true}.Start();
            return result.Task;
        }

        public override void Post(SendOrPostCallback callback, object state) => _queue.Add(() => callback(state));
    }

    /// <summary>
    /// The services the main window declares for its view models: notifications (recorded, never
    /// clicked) and the firmware dialogs (recording the view model shown).
    /// </summary>
    internal sealed class Ui : INotificationService
    {
        public List<NotificationViewModel> Notifications { get; } = new List<NotificationViewModel>();

        public List<object> Dialogs { get; } = new List<object>();

        /// <summary>The file the user picks in an open-file dialog; null cancels it.</summary>
        public string PickedFile { get; set; }

        public INotification CreateCustomNotification(object viewModel)
        {
            lock (Notifications)
                Notifications.Add((NotificationViewModel) viewModel);
            return new Notification();
        }

        private sealed class Notification : INotification
        {
            public Task<NotificationResult> ShowAsync() => Task.FromResult(NotificationResult.TimedOut);

            public void Hide()
            {
            }
        }
    
    }

    internal sealed class Dialog : IDialogService
    {
        private readonly Ui _ui;

        public Dialog(Ui ui) => _ui = ui;

        public UICommand ShowDialog(IEnumerable<UICommand> dialogCommands, string title, object viewModel)
        {
            _ui.Dialogs.Add(viewModel);
            return null;
        }
    }

    internal sealed class OpenFile : IOpenFileDialogService, IFileInfo
    {
        private readonly Ui _ui;

        public OpenFile(Ui ui) => _ui = ui;

        public string Filter { get; set; }

        public IFileInfo File => this;

        public string Name => System.IO.Path.GetFileName(_ui.PickedFile);

        public string DirectoryName => System.IO.Path.GetDirectoryName(_ui.PickedFile);

        public bool ShowDialog() => _ui.PickedFile != null;
    }
}
