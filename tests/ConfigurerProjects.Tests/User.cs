/*
 * Stands in for every dialog, message and dispatcher service the main window registers, so view
 * models run without opening windows. Tests set FileToPick, Answer and InDialog before acting,
 * then inspect Questions, Notifications, Dialogs and Closed. Each call completes synchronously on
 * the caller's thread, BeginInvoke included.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media;
using DevExpress.Mvvm;
using Jalmenex.Common.CommonResources.CustomMessageBox;

namespace ConfigurerProjects.Tests
{
    /// <summary>
    /// The user at the main window's dialogs, in place of the WPF services MainWindowView.xaml
    /// declares (they open windows): picks the file named, answers each question with the answer
    /// given, and keeps what the configurer showed.
    /// </summary>
    internal sealed class User : IOpenFileDialogService, ISaveFileDialogService, ICustomMessageBoxService, IMessageBoxService,
        INotificationService, IDialogService, IDispatcherService, ICurrentWindowService, ICurrentDialogService
    {
        public string FileToPick { get; set; }
        /// <summary>
        /// The default of No means any question a test did not prepare for is declined.
        /// </summary>
        public MessageResult Answer { get; set; } = MessageResult.No;
        public List<string> Questions { get; } = new List<string>();
        public List<object> Notifications { get; } = new List<object>();
        public List<object> Dialogs { get; } = new List<object>();
        /// <summary>What the user does while a dialog is open; returns the button pressed.</summary>
        public Func<object, UICommand> InDialog { get; set; } = vm => null;
        /// <summary>
        /// One Close method serves both ICurrentWindowService and ICurrentDialogService, so this
        /// counts closes from either.
        /// </summary>
        public int Closed { get; private set; }

        public string Filter { get; set; }
        public string DefaultFileName { get; set; }
        /// <summary>
        /// Stays null until a pick succeeds, and a later cancelled dialog leaves the previous pick
        /// in place.
        /// </summary>
        public IFileInfo File { get; private set; }

        public bool ShowDialog()
        {
            // A null FileToPick acts as a cancelled dialog; the open and save file dialog services
            // both reach this method.
            if (FileToPick == null) return false;
            File = new Picked(FileToPick);
            return true;
        }

        /// <summary>
        /// The image is dropped, so this overload records and answers like the plain one.
        /// </summary>
        public MessageResult Show(string text, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult, ImageSource image) =>
            Show(text, caption, button, icon, defaultResult);

        public MessageResult Show(string text, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult)
        {
            Questions.Add(text);
            return Answer;
        }

        public INotification CreateCustomNotification(object viewModel)
        {
            Notifications.Add(viewModel);
            // The returned notification's ShowAsync completes at once with TimedOut, so code
            // awaiting it never waits for a user.
            return new Shown();
        }

        public UICommand ShowDialog(IEnumerable<UICommand> dialogCommands, string title, object viewModel)
        {
            Dialogs.Add(viewModel);
            // With the default InDialog this returns null, as if no button had been pressed.
            return InDialog(viewModel);
        }

        /// <summary>
        /// The action runs at once on the caller's thread, so dispatched work has finished when
        /// this returns.
        /// </summary>
        public void BeginInvoke(Action action) => action();

        public void Close() => Closed++;

        /// <summary>One of the window's named dialog services (a service is registered once).</summary>
        public sealed class Dialog : IDialogService
        {
            private readonly User _user;

            public Dialog(User user) => _user = user;

            /// <summary>
            /// Forwards to the owning User, so dialogs shown through any named service land in the
            /// same Dialogs list.
            /// </summary>
            public UICommand ShowDialog(IEnumerable<UICommand> dialogCommands, string title, object viewModel) =>
                _user.ShowDialog(dialogCommands, title, viewModel);
        }

        private sealed class Picked : IFileInfo
        {
            public Picked(string path)
            {
                // For example, "data/p.xml" gives Name "p.xml" and DirectoryName "data".
                Name = Path.GetFileName(path);
                DirectoryName = Path.GetDirectoryName(path);
            }

            public string Name { get; }
            public string DirectoryName { get; }
        }

        private sealed class Shown : INotification
        {
            public Task<NotificationResult> ShowAsync() => Task.FromResult(NotificationResult.TimedOut);
            public void Hide() { }
        }
    }
}
