// Stand-in for the collection helper the view models import from DevExpress.Xpf.CodeView.
using System.Collections.Generic;

namespace DevExpress.Xpf.CodeView
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }
}

namespace DevExpress.XtraPrinting.Native
{
    public static class EnumerableExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            using (var enumerator = source.GetEnumerator())
                return !enumerator.MoveNext();
        }
    }
}
