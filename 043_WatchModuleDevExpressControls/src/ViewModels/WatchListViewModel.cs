/*
 * Keeps the watch list's rows and, while watching, polls them on a thread-pool task: each round
 * reads every readable watchable, with one Read call per Communication carrying all of its
 * watchables, then waits Delay milliseconds. StartWatch and PauseWatch share _watching, and null
 * there means paused. Write sets a new value on the watchable and sends it through its
 * communication. A RefreshWatchableSourceMessage moves rows from an old source to a new one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using WatchCommonAccessLibrary;
using WatchCommonAccessLibrary.Messages;

namespace WatchModule.DevExpressControls.ViewModels
{
    /// <summary>
    /// The watched values. While watching, every readable value is read through its communication,
    /// one read per communication, then the persisted watch delay passes before the next round.
    /// </summary>
    public class WatchListViewModel
    {
        /// <summary>
        /// The delay when none is saved; the configurer's settings allow no less.
        /// </summary>
        private const int DefaultDelay = 100;

        /// <summary>
        /// Non-null only while a poll loop runs; the loop holds its own token, so PauseWatch can
        /// drop this field right after cancelling.
        /// </summary>
        private CancellationTokenSource _watching;

        public WatchListViewModel()
        {
            Messenger.Default.Register<RefreshWatchableSourceMessage>(this, OnRefreshWatchableSource);
        }

        public ObservableCollection<WatchRowViewModel> Rows { get; } = new ObservableCollection<WatchRowViewModel>();

        public bool IsWatching => _watching != null;

        /// <summary>
        /// A value already watched (same Id) is not added twice.
        /// </summary>
        public void Add(IEnumerable<IWatchable> watchables)
        {
            foreach (var watchable in watchables)
            {
                // Rows grows inside the loop, so an Id that appears twice in the same input is
                // also added once.
                if (Rows.All(row => row.Watchable.Id != watchable.Id))
                {
                    Rows.Add(new WatchRowViewModel(watchable, this));
                }
            }
        }

        public void Remove(IEnumerable<Guid> ids)
        {
            var removed = new HashSet<Guid>(ids);
            // ToList takes the matches first, since removing from Rows while enumerating it would
            // throw.
            foreach (var row in Rows.Where(row => removed.Contains(row.Watchable.Id)).ToList())
            {
                Rows.Remove(row);
            }
        }

        public void Clear() => Rows.Clear();

        public void StartWatch()
        {
            if (_watching != null)
            {
                return;
            }
            _watching = new CancellationTokenSource();
            Task.Run(() => Poll(_watching.Token));
        }

        public void PauseWatch()
        {
            _watching?.Cancel();
            _watching = null;
        }

        public Task Write(IWatchable watchable, IValue value)
        {
            watchable.Value = value;
            return watchable.Communication.Write(new[] { watchable });
        }

        /// <summary>
        /// Read again on every round, so a changed setting applies from the next wait; text that is
        /// not an integer gives 100.
        /// </summary>
        public static int Delay => int.TryParse(WatchDelayWrapper.Value, out var delay) ? delay : DefaultDelay;

        private async Task Poll(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // Rows is read afresh each round, so rows added or removed while watching count
                // from the next round.
                var readable = Rows.Select(row => row.Watchable).Where(watchable => watchable.CanRead).ToList();
                foreach (var group in readable.GroupBy(watchable => watchable.Communication))
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    await group.Key.Read(group.ToList());
                }
                try
                {
                    // Cancelling during the wait ends the loop at once rather than after a full
                    // delay.
                    await Task.Delay(Delay, token);
                }
                catch (TaskCanceledException)
                {
                    return;
                }
            }
        }

        private void OnRefreshWatchableSource(RefreshWatchableSourceMessage message)
        {
            foreach (var row in Rows.Where(row => row.Watchable.Source == message.OldSource))
            {
                row.Watchable.RefreshSource(message.NewSource);
            }
        }
    }
}
