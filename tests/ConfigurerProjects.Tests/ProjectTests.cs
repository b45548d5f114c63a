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
        public void J6_J8_ProjectWithTwoProtocolsIsSavedOpenedEqualAndAnUnsavedChangeAsksFirst()
        {
            var configurer = WithTwoDevices();
            var model = configurer.Model;
            Assert.Equal(new[] {"MX-210", Devices.PackageName}, model.Project.Devices.Select(d => d.DeviceName));
            var path = Path.Combine(_devices.Folder, "line1" + Resources.ProjectFileExtension);

            // Unsaved: New asks; Cancel keeps the project.
            configurer.User.Answer = MessageResult.Cancel;
            Press(configurer.ViewModel.ToolbarFileItems[0]);
            Assert.Single(configurer.User.Questions);
            Assert.Equal(2, model.Project.Devices.Count());

            // Save as.
            configurer.User.FileToPick = path;
            Press(configurer.ViewModel.ToolbarFileItems[3]);
            Assert.True(File.Exists(path));
            Assert.Equal(path, model.ProjectFilePath);
            Assert.Equal("line1", model.Project.ProjectName);
            Assert.False(configurer.ViewModel.IsChanged);

            // New, now without a question.
            Press(configurer.ViewModel.ToolbarFileItems[0]);
            Assert.Single(configurer.User.Questions);
            Assert.Empty(model.Project.Devices);

            // Open.
            Press(configurer.ViewModel.ToolbarFileItems[1]);
            var opened = model.Project.Devices.ToList();
            Assert.Equal(new[] {"MX-210", Devices.PackageName}, opened.Select(d => d.DeviceName));
            Assert.Equal(new[] {"127.0.0.1:" + Devices.TcpPort, "1:1"}, opened.Select(d => d.DeviceCommunication.Address));
            Assert.Equal(20.5m, opened[0].AllDeviceParameters.Single(p => p.Name == "Setpoint").Value);
            Assert.Equal(path, model.ProjectFilePath);
            Assert.Equal(2, configurer.ViewModel.DevicesWithoutGroup.Count);
        }
    }
}
