/*
 * Maps a value-type name to a default value by upper-casing the name and running the matching
 * factory, so each hit builds a fresh object.
 */
namespace Jalmenex.CommonConfiguration
{
    using System;
    using System.Collections.Generic;

    public class ConfigDefaultValueManager : Interfaces.IDefaultValueManager
    {
        private readonly Dictionary<string, Func<object>> _defaultValues;

        public ConfigDefaultValueManager(Dictionary<string, Func<object>> defaultValues)
        {
            _defaultValues = defaultValues;
        }

        public object TypeNameToValue(string name)
        {
            // A null or unknown name gives null.
            return name != null && _defaultValues.ContainsKey(name.ToUpper()) ? _defaultValues[name.ToUpper()]() : null;
        }
    }
}
