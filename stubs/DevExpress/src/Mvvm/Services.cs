// Stand-in for the DevExpress.Mvvm service interfaces and the service container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public interface ISupportServices
    {
        IServiceContainer ServiceContainer { get; }
    }

    public interface ISupportParentViewModel
    {
        object ParentViewModel { get; set; }
    }

    public interface IServiceContainer
    {
        void RegisterService(object service);
        void RegisterService(string key, object service);
        void UnregisterService(object service);
        T GetService<T>() where T : class;
        T GetService<T>(string key) where T : class;
    }

    /// <summary>
    /// Holds the services of one view model; a service not found here is looked up in the parent
    /// view model's container and then in <see cref="Default"/>.
    /// </summary>
    public class ServiceContainer : IServiceContainer
    {
        private static IServiceContainer _default;
        private readonly object _owner;
        private readonly List<KeyValuePair<string, object>> _services = new List<KeyValuePair<string, object>>();

        public ServiceContainer(object owner)
        {
            _owner = owner;
        }

        public static IServiceContainer Default
        {
            get => _default ?? (_default = new ServiceContainer(null));
            set => _default = value;
        }

        public void RegisterService(object service) => RegisterService(null, service);

        public void RegisterService(string key, object service)
        {
            if (service == null) throw new ArgumentNullException(nameof(service));
            UnregisterService(service);
            _services.Add(new KeyValuePair<string, object>(key, service));
        }

        public void UnregisterService(object service)
        {
            _services.RemoveAll(p => ReferenceEquals(p.Value, service));
        }

        public T GetService<T>() where T : class => GetService<T>(null);

        public T GetService<T>(string key) where T : class
        {
            var local = _services.Where(p => p.Value is T && (key == null || p.Key == key)).Select(p => (T)p.Value).LastOrDefault();
            if (local != null)
                return local;
            var parent = ((_owner as ISupportParentViewModel)?.ParentViewModel as ISupportServices)?.ServiceContainer;
            if (parent != null && parent != this)
                return parent.GetService<T>(key);
            return ReferenceEquals(this, _default) ? null : Default.GetService<T>(key);
        }
    }

    public class UICommand
    {
        public UICommand() { }

        public UICommand(object id, object caption, ICommand command, bool isDefault, bool isCancel)
        {
            Id = id;
            Caption = caption;
            Command = command;
            IsDefault = isDefault;
            IsCancel = isCancel;
        }

        public object Id { get; set; }
        public object Caption { get; set; }
        public ICommand Command { get; set; }
        public bool IsDefault { get; set; }
        public bool IsCancel { get; set; }
    }

    public interface IDialogService
    {
        UICommand ShowDialog(IEnumerable<UICommand> dialogCommands, string title, object viewModel);
    }

    public interface ICurrentWindowService
    {
        void Close();
    }

    public interface ICurrentDialogService
    {
        void Close();
    }

    public interface IDispatcherService
    {
        void BeginInvoke(Action action);
    }

    public enum NotificationResult
    {
        Activated,
        UserCanceled,
        TimedOut,
        ApplicationHidden,
        Dropped,
        Accepted,
        Rejected,
        Unknown,
    }

    public interface INotification
    {
        Task<NotificationResult> ShowAsync();
        void Hide();
    }

    public interface INotificationService
    {
        INotification CreateCustomNotification(object viewModel);
    }

    public enum MessageButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }

    public enum MessageIcon { None, Error, Question, Warning, Information }

    public enum MessageResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public interface IMessageBoxService
    {
        MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult);
    }

    public static class MessageBoxServiceExtensions
    {
        public static MessageBoxResult Show(this IMessageBoxService service, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            var result = service.Show(messageBoxText, caption, (MessageButton)button, ToMessageIcon(icon), MessageResult.None);
            return (MessageBoxResult)result;
        }

        private static MessageIcon ToMessageIcon(MessageBoxImage icon)
        {
            switch (icon)
            {
                case MessageBoxImage.Error: return MessageIcon.Error;
                case MessageBoxImage.Question: return MessageIcon.Question;
                case MessageBoxImage.Warning: return MessageIcon.Warning;
                case MessageBoxImage.Information: return MessageIcon.Information;
                default: return MessageIcon.None;
            }
        }
    }

    public interface IFileInfo
    {
        string Name { get; }
        string DirectoryName { get; }
    }

    public interface IFileDialogServiceBase
    {
        string Filter { get; set; }
        IFileInfo File { get; }
        bool ShowDialog();
    }

    public interface IOpenFileDialogService : IFileDialogServiceBase { }

    public interface ISaveFileDialogService : IFileDialogServiceBase
    {
        string DefaultFileName { get; set; }
    }

    public interface IFolderBrowserDialogService
    {
        string ResultPath { get; }
        bool ShowDialog();
    }
}
