/*
 * Holds the application state that is exported for MEF: plugin tree modules, all communications in
 * one list, a watch, a DHCP controller, and the current project with its file path. The
 * constructor fills these, registers serializer known types and may open a project named on the
 * command line. Saving writes the zipped, serialized project to a file, and opening reverses that.
 * Both run device analytics over the project's devices, and every assignment to Project locks
 * password-protected devices before raising ProjectChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Helpers;
using Configurer.CommonObjects.Host;
using Configurer.CommonObjects.ProjectClasses;
using DHCPLibrary;
using Jalmenex.Common.Tools.Serialization;
using FenleLix.Localization.Properties;
using Jalmenex.UI.Framework.PropertyChangedExtension;
using PluginsCommonAccessLibrary;
using WatchCommonAccessLibrary;
using FenleLix.Classes;
using Jalmenex.Common.Tools.Logging;

namespace FenleLix.Models
{
    [Export]
    public class MainApplicationModel: IHost, INotifyPropertyChanged
    {
        public IEnumerable<ITreeViewModule> PluginsFactories => _pluginFactories;

        private readonly List<ITreeViewModule> _pluginFactories;
        private readonly List<ICommunication> _communications;
        private readonly IWatchModule _watchModule;
        private Project _project;

        public IEnumerable<ICommunication> Communications => _communications;
        public IWatch Watch { get; }

        public string ProjectFilePath { get; private set; }
        public DhcpController DhcpController { get; private set; }

        public void NewProject()
        {
            // Goes through the property setter, so devices are locked and ProjectChanged fires.
            // The empty path then sends the next save in SaveProjectService to Save As.
            Project = new Project();
            ProjectFilePath = String.Empty;
        }

        public async Task SaveProjectAsync(string filePath)
        {
            try
            {
                var deviceAnalyticsProcessor = new DeviceAnalyticsProcessor();
                // Analytics run before anything is written, so a failure there leaves the path,
                // the name and the file untouched.
                await deviceAnalyticsProcessor.ProcessAnalyticsForDevicesAsync(Project.Devices);

                // The path and name are updated before WriteAllBytes, so they already hold the new
                // values if the write throws.
                ProjectFilePath = filePath;
                // Example: a filePath ending in "Plant.proj" gives the project name "Plant".
                Project.ProjectName = Path.GetFileNameWithoutExtension(filePath);
                File.WriteAllBytes(filePath, SerializeProject());
            }
            catch (Exception exception)
            {
                JalmenexLogging.LogErrorException(typeof(MainApplicationModel), "SaveProject", string.Empty, exception);
                // The exception is logged and then rethrown, so callers such as SaveProjectService
                // can report it.
                throw;
            }
        }

        public void OpenProject(string filePath)
        {
            if (File.Exists(filePath))
            {
                // The path is set only after deserializing, so a failed read leaves
                // ProjectFilePath pointing at the current file.
                var project = DeSerializeProject(File.ReadAllBytes(filePath));
                ProjectFilePath = filePath;
                Project = project;
                var deviceAnalyticsProcessor = new DeviceAnalyticsProcessor();
                // RunSync blocks the caller until the analytics task finishes, which keeps
                // OpenProject synchronous.
                AsyncHelper.RunSync(() => deviceAnalyticsProcessor.ProcessAnalyticsForDevicesAsync(Project.Devices));
            }
            else
                throw new FileNotFoundException(Resources.FileNotFoundError, filePath);
        }

        public event EventHandler ProjectChanged;

        [ImportingConstructor]
        public MainApplicationModel([ImportMany]IEnumerable<ICommunication> communications,
            [ImportMany]IEnumerable<IOfflineCommunication> offlineCommunications,
            [ImportMany]IEnumerable<ITreeViewModule> pluginFactories, [Import] IWatchModule watchModule)
        {
            _pluginFactories = pluginFactories.ToList();
            _communications = communications.ToList();
            // Offline communications follow the online ones in the single list exposed as
            // Communications.
            _communications.AddRange(offlineCommunications);
            _watchModule = watchModule;
            Watch = _watchModule.CreateNewWatch();
            InitializeDhcp();
            Project = new Project();
            // Known types from every communication, and then from the universal gateway, are added
            // through Project.AddKnownTypes. SerializeProject and DeSerializeProject pass
            // Project.GetKnownTypes() to the serializer.
            foreach (var communication in _communications)
            {
                Project.AddKnownTypes(communication.KnownTypes);
            }
            Project.AddKnownTypes(GatewayModel.UniversalGateway.KnownTypes);

            try
            {
                var args = Environment.GetCommandLineArgs();
                // Environment.GetCommandLineArgs puts the executable at index 0. A launch with the
                // arguments "ProjectOpened" and an existing file path therefore opens that file,
                // and the keyword must match exactly, including case.
                if (args.Length >= 3 && args[1] == "ProjectOpened" && File.Exists(args[2]))
                {
                    OpenProject(args[2]);
                }
            }
            catch (Exception e)
            {
                // A failure while opening is logged and not rethrown, so construction still
                // completes.
                JalmenexLogging.LogErrorException(typeof(MainApplicationModel), "OpenProject", string.Empty, e);
            }

            // Runs whether or not a project was opened, on whichever project is assigned at this
            // point.
            Project.RefreshLastChangesTime();
        }

        private void InitializeDhcp()
        {
            DhcpController = new DhcpController();
        }

        private void LockCryptedDevice()
        {
            // Every password-protected device in the newly assigned project gets IsLocked set,
            // while other devices keep their state.
            foreach (var device in Project.Devices.Where(dev => dev.IsPasswordProtected))
            {
                device.IsLocked = true;
            }
        }

        private byte[] SerializeProject()
        {
            return FileZipping.Zip(Serialization.Serialize(Project, Project.GetKnownTypes().ToArray()));
        }

        private Project DeSerializeProject(byte[] archive)
        {
            // Throws if the payload is not a Project, so the current project stays assigned.
            var project = Serialization.Deserialize(FileZipping.Unzip(archive), typeof(Project), Project.GetKnownTypes().ToArray()) as Project;
            if (project == null)
                throw new InvalidDataException("The file does not contain a project.");
            return project;
        }

        private void OnProjectChanged()
        {
            ProjectChanged?.Invoke(this, EventArgs.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> action)
        {
            // The handler is copied to a local so that a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler == null) return;
            var propertyName = PropertyExtensions.GetPropertyName(action);
            var e = new PropertyChangedEventArgs(propertyName);
            handler(this, e);
        }

        public Project Project
        {
            get { return _project; }
            set
            {
                // The field is set first so that LockCryptedDevice works on the new project.
                // ProjectChanged fires only after its devices are locked.
                _project = value;
                LockCryptedDevice();
                OnProjectChanged();
            }
        }
    }
}
