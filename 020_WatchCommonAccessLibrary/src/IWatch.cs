/*
 * Contract for a watch: a WPF content view plus a set of watchables that can be added singly or in
 * batches, removed by Guid, cleared, and started or paused.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace WatchCommonAccessLibrary
{
    public interface IWatch
    {
        ContentControl WatchView { get; }
        IEnumerable<IWatchable> CurrentWatchables { get; }

        void AddWatchable(IWatchable watchable);

        void AddRangeWatchables(IEnumerable<IWatchable> watchables);

        void RemoveWatchable(System.Guid id);

        void RemoveRangeWatchables(IEnumerable<System.Guid> ids);

        void Clear();

        void StartWatch();

        void PauseWatch();
    }
}
