/*
 * Wraps one watchable for a grid row: it forwards the watchable's PropertyChanged events as its
 * own, with itself as sender, and hands a set Value to WatchListViewModel.Write instead of storing
 * it.
 */
using System.ComponentModel;
using WatchCommonAccessLibrary;

namespace WatchModule.DevExpressControls.ViewModels
{
    /// <summary>
    /// A row of the watch list; an edited value is written to the device at once.
    /// </summary>
    public class WatchRowViewModel : INotifyPropertyChanged
    {
        private readonly WatchListViewModel _owner;

        public WatchRowViewModel(IWatchable watchable, WatchListViewModel owner)
        {
            Watchable = watchable;
            _owner = owner;
            Watchable.PropertyChanged += (sender, e) => PropertyChanged?.Invoke(this, e);
        }

        public IWatchable Watchable { get; }

        public string Source => Watchable.Source;
        public string Name => Watchable.Name;
        public string FullName => Watchable.FullName;
        public string ErrorMessage => Watchable.ErrorMessage;
        public string DataTemplate => Watchable.DataTemplate;
        public bool CanWrite => Watchable.CanWrite;

        public IValue Value
        {
            get => Watchable.Value;
            // Write first puts the value on the watchable, so the getter returns it at once, and
            // then starts the device write, whose task is not awaited.
            set => _owner.Write(Watchable, value);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
