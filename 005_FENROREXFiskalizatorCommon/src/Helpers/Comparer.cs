using System.Collections.Generic;

namespace Common.Helpers
{
    public static class Comparer
    {
        /// <summary>
        /// True when the two values differ.
        /// </summary>
        public static bool ComparerPrimitiveValue<T>(T newValue, T oldValue)
        {
            return !EqualityComparer<T>.Default.Equals(newValue, oldValue);
        }
    }
}
