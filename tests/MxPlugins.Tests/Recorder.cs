using System;
using System.Collections.Generic;

namespace MxPlugins.Tests
{
    /// <summary>Progress as the configurer's search view receives it, kept in order.</summary>
    internal sealed class Recorder<T> : IProgress<T>
    {
        public List<T> Reports { get; } = new List<T>();

        public void Report(T value) => Reports.Add(value);
    }
}
