using System;
using System.Collections.Generic;
using System.Linq;

namespace ReplicationUtilite.DomainLayer
{
    /// <summary>
    /// Equality and the hash come from GetEqualityAttributes, compared in order. Derived classes
    /// must yield the same attributes in the same order every time.
    /// </summary>
    public abstract class ValueObject<T> where T: ValueObject<T>
    {
        protected abstract IEnumerable<Object> GetEqualityAttributes();

        public override Boolean Equals(Object obj)
        {
            return Equals(obj as T);
        }

        protected Boolean Equals(T other)
        {
            // The cast selects the overloaded ==, which goes through Object.Equals and does not
            // re-enter this method for a null operand.
            if ((ValueObject<T>)other == null)
            {
                return false;
            }
            
            return GetEqualityAttributes().SequenceEqual(other.GetEqualityAttributes());
        }

        public override Int32 GetHashCode()
        {
            Int32 hash = 17;

            foreach (var item in GetEqualityAttributes())
            {
                // Null attributes add 0. Example: for ("COM1", null) the hash is (17 * 31 +
                // h("COM1")) * 31.
                hash = hash * 31 + ((item == null) ? 0 : item.GetHashCode());
            }

            return hash;
        }

        /// <summary>
        /// Статический оператор ==.
        /// </summary>
        /// <param name="a">
        /// Первый операнд.
        /// </param>
        /// <param name="b">
        /// Второй операнд.
        /// </param>
        /// <returns>
        /// Результат Equals.
        /// </returns>
        public static Boolean operator ==(ValueObject<T> a, ValueObject<T> b)
        {
            // Object.Equals handles null on either side before calling the virtual Equals.
            return Object.Equals(a, b);
        }

        /// <summary>
        /// Статический оператор !=.
        /// </summary>
        /// <param name="a">
        /// Первый операнд.
        /// </param>
        /// <param name="b">
        /// Второй операнд.
        /// </param>
        /// <returns>
        /// Результат Equals.
        /// </returns>
        public static Boolean operator !=(ValueObject<T> a, ValueObject<T> b)
        {
            return !(a == b);
        }
    }
}
