using System.Collections.Generic;
using System.Threading.Tasks;
using DevExpress.Mvvm;

namespace DeviceServices.Tests
{
    /// <summary>
    /// What the configurer's views register for their view models (WPF does not run here): a
    /// folder or file picked by the user, and notifications, recorded with their texts.
    /// </summary>
    internal sealed class UiServices : IFolderBrowserDialogService, INotificationService, ISaveFileDialogService, IFileInfo
    {
        public string Filter { get; set; }

        public string DefaultFileName { get; set; }

        public IFileInfo File => this;

        public string Name => DefaultFileName + ".csv";

        public string DirectoryName => ResultPath;

        public string ResultPath { get; set; }

        public bool ShowDialog() => ResultPath != null;

        public List<FenleLix.ViewModels.NotificationViewModel> Notifications { get; } = new List<FenleLix.ViewModels.NotificationViewModel>();

        public INotification CreateCustomNotification(object viewModel)
        {
            Notifications.Add((FenleLix.ViewModels.NotificationViewModel) viewModel);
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
}
