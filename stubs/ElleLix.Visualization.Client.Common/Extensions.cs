// Stand-in for the ElleLix visualization client's common library (ElleLix.Visualization.Client.Common),
// which is not available here: only the members that the layout library calls.
namespace ElleLix.Visualization.Client.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Extension methods for collections and numbers.
    /// </summary>
    public static class Extensions
    {
        private const double Tolerance = 1e-10;

        public static bool IsEmpty(this IEnumerable source)
        {
            var enumerator = source.GetEnumerator();
            return !enumerator.MoveNext();
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Returns the items that are not equal to <paramref name="item"/>.
        /// </summary>
        public static IEnumerable<T> Exclude<T>(this IEnumerable<T> source, T item)
        {
            return source.Where(x => !EqualityComparer<T>.Default.Equals(x, item));
        }

        public static bool IsCloseTo(this double value, double other)
        {
            return Math.Abs(value - other) < Tolerance;
        }
    }
}
