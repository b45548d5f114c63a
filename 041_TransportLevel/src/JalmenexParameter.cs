/*
 * Describes one protocol parameter: its name hash, whether requests carry an index, the converter
 * for its bytes, and its current index and value.
 */
using System;
using TransportLevel.Converters;

namespace TransportLevel
{
    /// <summary>
    /// Параметр протокола: хэш имени, индекс, преобразователь и значение.
    /// </summary>
    [Serializable]
    public class JalmenexParameter
    {
        public JalmenexParameter(int hash, IValueConverter valueConverter, bool hasIndex)
        {
            // A missing converter is rejected here rather than later, when a value is encoded.
            if (valueConverter == null)
                throw new ArgumentNullException(nameof(valueConverter));
            Hash = hash;
            ValueConverter = valueConverter;
            HasIndex = hasIndex;
        }

        public int Hash { get; }

        public bool HasIndex { get; }

        /// <summary>
        /// JalmenexProtocol.CodeInData sends the index only when hasIndex is true.
        /// </summary>
        public int Index { get; set; }

        public IValueConverter ValueConverter { get; }

        public object Value { get; set; }
    }
}
