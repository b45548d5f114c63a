/*
 * Exposes the entries of a ResourceReader as a typed, lazily read sequence that LINQ can query.
 */
namespace Expressions
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Resources;

    public static class ExtensionMethods
    {
        public static IEnumerable<DictionaryEntry> GetDictionaryEntries(this ResourceReader resourceReader)
        {
            // Each entry comes from the reader's non-generic enumerator and is cast to
            // DictionaryEntry; the reader must stay open until iteration finishes.
            foreach (DictionaryEntry content in resourceReader)
            {
                yield return content;
            }
        }
    }
}
