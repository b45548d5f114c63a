// Stand-in for the DevExpress.Mvvm.Native collection helpers.
using System;
using System.Collections.Generic;

namespace DevExpress.Mvvm.Native
{
    public static class LinqExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
