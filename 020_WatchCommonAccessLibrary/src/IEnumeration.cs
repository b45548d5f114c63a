/*
 * Contract for a value chosen from an integer-keyed set of named options.
 */
using System.Collections.Generic;

namespace WatchCommonAccessLibrary
{
    public interface IEnumeration
    {
        Dictionary<int, string> Enumerations { get; }

        KeyValuePair<int, string> SelectedValue { get; set; }
    }
}
