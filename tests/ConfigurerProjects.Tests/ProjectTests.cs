using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using FenleLix.ViewModels.AddDevicesViewModels;
using MxCommunicationTcp.ViewModels;
using Xunit;
using Resources = FenleLix.Localization.Properties.Resources;

namespace ConfigurerProjects.Tests
{
    [Collection(Devices.Collection)]
    public class ProjectTests
    {
        private readonly Devices _devices;

        public ProjectTests(Devices devices)
        {
            _devices = devices;
        }

        /// <summary>
        /// The ribbon's Add button opens the add-devices dialog; the user chooses a channel and a
        /// protocol, searches, and adds the devices found. Returns the dialog's view model.
        /// </summary>
        internal static AddDeviceMainViewModel AddDevices(Configurer configurer, CommunicationChannel channel, string protocol,
            Action<ICommunication> typeIntoProtocolView, bool scan)
        {
            AddDeviceMainViewModel wizard = null;
            configurer.User.InDialog = vm =>
            {
                wizard = (AddDeviceMainViewModel) vm;
                var search = (DevicesSearchViewModel) wizard.SearchViewModel;
                search.SelectedChannel = channel;
                search.SelectedProtocol = search.Protocols.Single(p => p.Title == protocol);
                typeIntoProtocolView(search.SelectedProtocol);
                if (search.SelectedProtocol.IsNetworkScanAvailable)
                {
                    if (scan) search.IsScanGroupSelected = true;
                    else search.IsFindGroupSelected = true;
                }
                if (search.SearchCommand.CanExecute(null))
                    ((AsyncCommand) search.SearchCommand).ExecuteAsync().Wait();
                var selection = (DevicesSelectionViewModel) wizard.DevicesViewModel;
                ((AsyncCommand) selection.AddDevicesCommand).ExecuteAsync().Wait();
                return null;
            };
            Press(configurer.ViewModel.ToolbarDeviceItems[0]);
            configurer.User.InDialog = vm => null;
            return wizard;
        }

        internal static void Press(FenleLix.ViewModels.MenuButtonViewModel button)
        {
            Assert.True(button.Command.CanExecute(null), button.Title);
            if (button.Command is AsyncCommand command)
                command.ExecuteAsync().Wait();
            else
                button.Command.Execute(null);
        }

        internal static void TypeTcpAddress(ICommunication tcp, string ip, int port)
        {
            Field<FindDeviceViewModel>(tcp, "_findDeviceViewModel").IpAddressString = ip;
            Field<PortViewModel>(tcp, "_portViewModel").IpPortString = port.ToString();
            var range = Field<ScanNetworkViewModel>(tcp, "_scanNetworkViewModel");
            range.IpAddressEndString = "127.0.0.2";
            range.IpAddressStartString = "127.0.0.1";
        }

        internal static T Field<T>(object owner, string name) =>
            (T) owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);

        internal static Configurer WithTwoDevices()
        {
            var configurer = new Configurer();
            var tcp = configurer.Model.Communications.Single(c => c is MxCommunicationTcp.MainCommunication);
            AddDevices(configurer, tcp.Channels.First(), tcp.Title, p => TypeTcpAddress(p, "127.0.0.1", Devices.TcpPort), true);
            var offline = configurer.Model.Communications.Single(c => c is IOfflineCommunication);
            AddDevices(configurer, offline.Channels.First(), offline.Title, p =>
            {
                // The plug-in is loaded from the Communications folder: its view model is reached by name.
                dynamic list = Field<object>(p, "_offlineViewModel");
                foreach (dynamic configuration in list.DisplayedDeviceConfigs)
                    if (configuration.Name == Devices.PackageName)
                        list.SelectedConfiguration = configuration;
            }, false);
            return configurer;
        }

        [Fact]
        public void J6_J8_ProjectIsSavedAndOpenedBackAndAnUnsavedChangeAsksBeforeANewOne()
        {
            var configurer = new Configurer();
            var model = configurer.Model;
            var path = Path.Combine(_devices.Folder, "line1" + Resources.ProjectFileExtension);
            model.Project.DeviceGroupName = "Boiler room";
            model.Project.ProjectName = "line0";
            Assert.True(configurer.ViewModel.IsChanged);

            // Unsaved: New asks; Cancel keeps the project.
            configurer.User.Answer = MessageResult.Cancel;
            Press(configurer.ViewModel.ToolbarFileItems[0]);
            Assert.Equal(new[] {Resources.SaveProjectDescriptionChanged}, configurer.User.Questions);
            Assert.Equal("Boiler room", model.Project.DeviceGroupName);

            // Save as: the file the user picks.
            configurer.User.FileToPick = path;
            Press(configurer.ViewModel.ToolbarFileItems[3]);
            Assert.True(File.Exists(path));
            Assert.Equal(path, model.ProjectFilePath);
            Assert.Equal("line1", model.Project.ProjectName);
            Assert.False(configurer.ViewModel.IsChanged);

            // New: saved, so no question.
            Press(configurer.ViewModel.ToolbarFileItems[0]);
            Assert.Single(configurer.User.Questions);
            Assert.Null(model.Project.DeviceGroupName);
            Assert.Equal(string.Empty, model.ProjectFilePath);

            // Open: the same project again.
            Press(configurer.ViewModel.ToolbarFileItems[1]);
            Assert.Equal(path, model.ProjectFilePath);
            Assert.Equal(("line1", "Boiler room"), (model.Project.ProjectName, model.Project.DeviceGroupName));
            Assert.Contains("line1", configurer.ViewModel.WindowTitle);

            // A file of another kind is refused with a notice, and the project stays.
            File.WriteAllText(path + ".txt", "");
            configurer.User.FileToPick = path + ".txt";
            Press(configurer.ViewModel.ToolbarFileItems[1]);
            Assert.Equal(path, model.ProjectFilePath);
            Assert.Single(configurer.User.Notifications);
        }

        [Fact]
        public void J10_IpDistributionRunsTheDhcpServerAndHandsOutNothing()
        {
            var configurer = new Configurer();
            AddDeviceMainViewModel wizard = null;
            configurer.User.InDialog = vm =>
            {
                wizard = (AddDeviceMainViewModel) vm;
                return null;
            };

            Press(configurer.ViewModel.ToolbarDeviceItems[2]);

            Assert.IsType<IpDistributionViewModel>(wizard.SearchViewModel);
            var selection = (DevicesSelectionViewModel) wizard.DevicesViewModel;
            Assert.Empty(selection.GridViewModel.FoundedDevices);
            Assert.False(selection.AddDevicesCommand.CanExecute(null));
            Assert.Empty(configurer.Model.Project.Devices);
        }
    }
}
