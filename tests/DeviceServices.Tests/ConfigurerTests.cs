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
    }
}
