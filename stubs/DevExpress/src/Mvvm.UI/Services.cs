// Stand-in for the DevExpress.Mvvm.UI services a view declares for its view model: plain WPF
// implementations of the service interfaces.
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DevExpress.Mvvm.UI
{
    public class DispatcherService : ServiceBase, IDispatcherService
    {
        public void BeginInvoke(Action action) => Dispatcher.BeginInvoke(action);
    }

    public class CurrentWindowService : ServiceBase, ICurrentWindowService
    {
        public void Close() => Window.GetWindow(AssociatedObject)?.Close();
    }

    public class CurrentDialogService : ServiceBase, ICurrentDialogService, ICurrentWindowService
    {
        public void Close() => Window.GetWindow(AssociatedObject)?.Close();
    }

    public class MessageBoxService : ServiceBase, IMessageBoxService
    {
        public MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult)
        {
            var image = icon == MessageIcon.Error ? MessageBoxImage.Error
                : icon == MessageIcon.Question ? MessageBoxImage.Question
                : icon == MessageIcon.Warning ? MessageBoxImage.Warning
                : icon == MessageIcon.Information ? MessageBoxImage.Information
                : MessageBoxImage.None;
            return (MessageResult)MessageBox.Show(messageBoxText, caption, (MessageBoxButton)button, image, (MessageBoxResult)defaultResult);
        }
    }

    /// <summary>Shows the view model in a small window for a few seconds.</summary>
    public class NotificationService : ServiceBase, INotificationService
    {
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(6);

        public INotification CreateCustomNotification(object viewModel) => new Notification(viewModel, Duration);

        private sealed class Notification : INotification
        {
            private readonly object _viewModel;
            private readonly TimeSpan _duration;
            private Window _window;
            private TaskCompletionSource<NotificationResult> _result;

            public Notification(object viewModel, TimeSpan duration)
            {
                _viewModel = viewModel;
                _duration = duration;
            }

            public Task<NotificationResult> ShowAsync()
            {
                _result = new TaskCompletionSource<NotificationResult>();
                // The view model sits in a bare ContentPresenter, so only an implicit DataTemplate
                // for its type gives it a look; DevExpress's NotificationService draws custom
                // notifications with its CustomNotificationTemplate.
                _window = new Window
                {
                    Content = new ContentPresenter { Content = _viewModel },
                    DataContext = _viewModel,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStyle = WindowStyle.ToolWindow,
                    Topmost = true,
                    ShowActivated = false,
                };
                _window.MouseLeftButtonUp += (s, e) => Finish(NotificationResult.Activated);
                _window.Closed += (s, e) => _result.TrySetResult(NotificationResult.UserCanceled);
                var timer = new DispatcherTimer { Interval = _duration };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    Finish(NotificationResult.TimedOut);
                };
                _window.Show();
                timer.Start();
                return _result.Task;
            }

            public void Hide() => Finish(NotificationResult.Dropped);

            private void Finish(NotificationResult result)
            {
                _result?.TrySetResult(result);
                _window?.Close();
            }
        }
    }

    public class OpenFileDialogService : ServiceBase, IOpenFileDialogService
    {
        public string Filter { get; set; }
        public IFileInfo File { get; private set; }

        public bool ShowDialog()
        {
            // Only Filter reaches the dialog; DevExpress's OpenFileDialogService also has Title
            // and Multiselect, which this stub lacks.
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = Filter };
            if (dialog.ShowDialog() != true) return false;
            File = new FileInfoWrapper(dialog.FileName);
            return true;
        }
    }

    public class SaveFileDialogService : ServiceBase, ISaveFileDialogService
    {
        public string Filter { get; set; }
        public string DefaultFileName { get; set; }
        public IFileInfo File { get; private set; }

        public bool ShowDialog()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = Filter, FileName = DefaultFileName };
            if (dialog.ShowDialog() != true) return false;
            File = new FileInfoWrapper(dialog.FileName);
            return true;
        }
    }

    public class FolderBrowserDialogService : ServiceBase, IFolderBrowserDialogService
    {
        public string ResultPath { get; private set; }

        public bool ShowDialog()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = ResultPath ?? string.Empty })
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return false;
                ResultPath = dialog.SelectedPath;
                return true;
            }
        }
    }

    /// <summary>
    /// Holds just the chosen file's name and folder; DevExpress's IFileInfo also opens and reads
    /// the file and reports its length.
    /// </summary>
    internal sealed class FileInfoWrapper : IFileInfo
    {
        public FileInfoWrapper(string path)
        {
            Name = Path.GetFileName(path);
            DirectoryName = Path.GetDirectoryName(path);
        }

        public string Name { get; }
        public string DirectoryName { get; }
    }
}
