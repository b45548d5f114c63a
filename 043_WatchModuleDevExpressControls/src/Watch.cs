/*
 * Adapts one WatchListViewModel to the host's IWatch: every add, remove, clear, start and pause
 * call goes straight to the view model, with single items wrapped in one-element arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using WatchCommonAccessLibrary;
using WatchModule.DevExpressControls.ViewModels;
using WatchModule.DevExpressControls.Views;

namespace WatchModule.DevExpressControls
{
    /// <summary>
    /// One watch: the list of watched values with its view, made when the host first shows it.
    /// </summary>
    public class Watch : IWatch
    {
        private readonly WatchListViewModel _viewModel;
        private ContentControl _watchView;

        public Watch(WatchListViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// Made on first read and then reused, so every caller gets the same control bound to this
        /// view model.
        /// </summary>
        public ContentControl WatchView => _watchView ?? (_watchView = new WatchView { DataContext = _viewModel });

        /// <summary>
        /// ToList copies the watchables, so the returned sequence does not change when rows are
        /// added or removed later.
        /// </summary>
        public IEnumerable<IWatchable> CurrentWatchables => _viewModel.Rows.Select(row => row.Watchable).ToList();

        public void AddWatchable(IWatchable watchable) => _viewModel.Add(new[] { watchable });

        public void AddRangeWatchables(IEnumerable<IWatchable> watchables) => _viewModel.Add(watchables);

        public void RemoveWatchable(Guid id) => _viewModel.Remove(new[] { id });

        public void RemoveRangeWatchables(IEnumerable<Guid> ids) => _viewModel.Remove(ids);

        public void Clear() => _viewModel.Clear();

        public void StartWatch() => _viewModel.StartWatch();

        public void PauseWatch() => _viewModel.PauseWatch();
    }
}
