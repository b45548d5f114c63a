// Stand-in for the DevExpress.Mvvm commands: DelegateCommand, DelegateCommand<T>, AsyncCommand.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public interface IDelegateCommand : ICommand
    {
        void RaiseCanExecuteChanged();
    }

    public interface IAsyncCommand : IDelegateCommand
    {
        bool IsExecuting { get; }
    }

    public abstract class CommandBase<T> : IDelegateCommand
    {
        private readonly bool _useCommandManager;
        private EventHandler _canExecuteChanged;

        protected CommandBase(bool? useCommandManager)
        {
            _useCommandManager = useCommandManager ?? true;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                _canExecuteChanged += value;
                if (_useCommandManager) CommandManagerHook.Add(value);
            }
            remove
            {
                _canExecuteChanged -= value;
                if (_useCommandManager) CommandManagerHook.Remove(value);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            _canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);
    }

    /// <summary>
    /// WPF's CommandManager; where WPF is absent (tests under Mono) only RaiseCanExecuteChanged notifies.
    /// </summary>
    internal static class CommandManagerHook
    {
        public static void Add(EventHandler handler)
        {
            try { Subscribe(handler, true); }
            catch (FileNotFoundException) { }
        }

        public static void Remove(EventHandler handler)
        {
            try { Subscribe(handler, false); }
            catch (FileNotFoundException) { }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Subscribe(EventHandler handler, bool add)
        {
            if (add) CommandManager.RequerySuggested += handler;
            else CommandManager.RequerySuggested -= handler;
        }
    }

    public class DelegateCommand<T> : CommandBase<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute) : this(execute, null, null) { }

        public DelegateCommand(Action<T> execute, bool useCommandManager) : this(execute, null, useCommandManager) { }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute) : this(execute, canExecute, null) { }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute, bool? useCommandManager) : base(useCommandManager)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute == null || _canExecute(Convert(parameter));

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute(Convert(parameter));
        }

        private static T Convert(object parameter) => parameter == null ? default(T) : (T)parameter;
    }

    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action execute) : this(execute, null, null) { }

        public DelegateCommand(Action execute, bool useCommandManager) : this(execute, null, useCommandManager) { }

        public DelegateCommand(Action execute, Func<bool> canExecute) : this(execute, canExecute, null) { }

        public DelegateCommand(Action execute, Func<bool> canExecute, bool? useCommandManager)
            : base(o => execute(), canExecute == null ? (Func<object, bool>)null : o => canExecute(), useCommandManager)
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
        }
    }

    /// <summary>
    /// Runs a task; while it runs the command cannot be executed again unless allowMultipleExecution is set.
    /// </summary>
    public class AsyncCommand : CommandBase<object>, IAsyncCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;
        private readonly bool _allowMultipleExecution;

        public AsyncCommand(Func<Task> execute) : this(execute, null, false, null) { }

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute) : this(execute, canExecute, false, null) { }

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute, bool allowMultipleExecution) : this(execute, canExecute, allowMultipleExecution, null) { }

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute, bool allowMultipleExecution, bool? useCommandManager)
            : base(useCommandManager)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
            _allowMultipleExecution = allowMultipleExecution;
        }

        public bool IsExecuting { get; private set; }

        public override bool CanExecute(object parameter) =>
            (_allowMultipleExecution || !IsExecuting) && (_canExecute == null || _canExecute());

        public override async void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;
            await ExecuteAsync();
        }

        public async Task ExecuteAsync()
        {
            IsExecuting = true;
            RaiseCanExecuteChanged();
            try
            {
                await _execute();
            }
            finally
            {
                IsExecuting = false;
                RaiseCanExecuteChanged();
            }
        }
    }
}
