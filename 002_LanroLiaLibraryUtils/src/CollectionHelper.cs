/*
 * Small helpers for sequences: an all-equal test, joining elements into text, and a check for
 * types that implement IEnumerable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Library.Utils
{
    public static class CollectionHelper
    {
        public static bool AllTheSame<T>(this IEnumerable<T> input)
        {
            // Null or empty input gives false; each element is compared to the first with Equals,
            // so a single element gives true.
            return input != null && input.Any() && input.All(e => e.Equals(input.First()));
        }

        public static string IEnumerableToString<T>(IEnumerable<T> objs, string separator = ", ")
        {
            if (objs == null)
            {
                return null;
            }

            return string.Join(separator, objs.Select(o => o.ToString()).ToArray());
        }

        public static bool IsEnumerableType(Type type)
        {
            return (type.GetInterface("IEnumerable") != null);
        }
    }
}
