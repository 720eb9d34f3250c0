/*
 * List versions of the array Join and Last extensions, plus Map, which converts each item and
 * keeps only non-null results.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

namespace OpenApi
{
    public static class LYCollectionExtension
    {
        public static string Join<T>(this List<T> list, string seperator, string enclosed)
        {
            if (seperator == null)
                seperator = string.Empty;
            if (enclosed == null)
                enclosed = string.Empty;
            StringBuilder result = new StringBuilder();
            list.ForEach(delegate(T item)
            {
                // Null items are skipped entirely, and a separator is added only once the builder
                // holds text, so [null,"a","b"] with "," gives a,b.
                if (item != null)
                    result.Append(string.Format("{0}{1}{2}{1}",
                        result.Length == 0 ? string.Empty : seperator, enclosed, item.ToString()));
            });
            return result.ToString();
        }
        public static string Join<T>(this List<T> list, string seperator) { return Join<T>(list, seperator, string.Empty); }
        public static string Join<T>(this List<T> list) { return Join<T>(list, string.Empty, string.Empty); }

        public static List<TOutput> Map<TInput, TOutput>(this List<TInput> list, Converter<TInput, TOutput> converter)
        {
            List<TOutput> results = new List<TOutput>();
            list.ForEach(delegate(TInput l)
            {
                TOutput tmp = converter(l);
                // Null results are dropped, so the output can be shorter than the input.
                if (tmp != null)
                    results.Add(tmp);
            });
            return results;
        }

        /// <summary>
        /// Needs a non-empty list.
        /// </summary>
        public static T Last<T>(this List<T> list) { return list[list.Count - 1]; }
    }
}
