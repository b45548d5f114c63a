/*
 * Contract for asynchronous batch reads and writes of watchables, which can be compared for
 * equality with other communication objects.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WatchCommonAccessLibrary
{
    public interface IWatchableCommunication : IEquatable<IWatchableCommunication>
    {
        Task Read(IEnumerable<IWatchable> watchables);

        Task Write(IEnumerable<IWatchable> watchables);
    }
}
