/*
 * Contract for one watched item, covering its Guid identity, source string, IValue contents, read
 * and write flags, error text, change notifications, and the communication object that handles its
 * input and output.
 */
using System;
using System.ComponentModel;

namespace WatchCommonAccessLibrary
{
    public interface IWatchable : INotifyPropertyChanged
    {
        string Name { get; }
        string FullName { get; }
        string Source { get; }
        IValue Value { get; set; }
        bool CanRead { get; }
        bool CanWrite { get; }
        string DataTemplate { get; }
        Guid Id { get; }
        IWatchableCommunication Communication { get; }
        string ErrorMessage { get; set; }
        void RefreshSource(string source);
    }
}
