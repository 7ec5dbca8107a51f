/*
 * Static helpers over generic sequences, lists and bags: set-style union, intersection and
 * difference, first-item and most-frequent lookups, filtering to values seen exactly once, and
 * bulk add, remove and index search. Methods share no state, and only GetFirstItem calls another,
 * TryGetFirst. Equality is the type's default, through Contains, HashSet and GroupBy.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Norlania.Library.DataTypes
{
    public static class CollectionTools<T>
    {
        public static List<T> Union(params IEnumerable<T>[] sources)
        {
            if (sources == null || sources.Length == 0)
                return new List<T>();  // Handle empty or null array case

            List<T> result = new List<T>();
            // Null sources are skipped, and the result keeps first-seen order, so {1,2} and {2,3}
            // give [1,2,3].
            foreach (var source in sources.Where(c => c != null))
                foreach (var item in source)
                    if (!result.Contains(item))
                        result.Add(item);
            return result;
        }

        public static List<T> Intersect(params IEnumerable<T>[] sources)
        {
            // Unlike Union, one null source makes the whole intersection empty.
            if (sources == null || sources.Length == 0 || sources.Any(c => c == null))
                return new List<T>();  // Handle empty or null array or any null collection in array case

            // The set drops duplicates, so each shared value appears once in the result.
            var result = new HashSet<T>(sources.First());
            foreach (var source in sources.Skip(1))
                result.IntersectWith(source);
            return result.ToList();
        }

        public static T GetFirstItem(IEnumerable<T> source)
        {
            // The success flag is ignored, so an empty source yields default(T).
            TryGetFirst(source, out T firstItem);
            return firstItem; // will return default if no first item exists
        }

        public static bool TryGetFirst(IEnumerable<T> source, out T result)
        {
            var enumerator = source.GetEnumerator();
            if (enumerator.MoveNext())
            {
                result = enumerator.Current;
                return true;
            }

            result = default;
            return false;
        }

        public static T GetMostOccuringValue(IEnumerable<T> source)
        {
            if (!source.Any())
                return default;

            // Groups come in first-appearance order, so on a tie the earliest value wins:
            // [a,b,b,a] returns a.
            IEnumerable<IGrouping<T, T>> grouping = source.GroupBy(item => item);
            int maxCount = grouping.Max(group => group.Count());
            return grouping.Where(group => group.Count() == maxCount).First().Key;
        }

        public static List<T> GetUniqueValuesOnly(IEnumerable<T> source)
        {
            List<T> registry = new List<T>();
            List<T> duplicates = new List<T>();

            // An item stays in registry only while seen once; [1,2,1,3,1] gives [2,3].
            foreach (var item in source)
            {
                // Without this check a third occurrence would be added back to registry.
                if (duplicates.Contains(item))
                    continue;

                if (registry.Contains(item))
                {
                    duplicates.Add(item);
                    registry.Remove(item);
                }
                else
                    registry.Add(item);
            }

            return registry;
        }

        public static void AddIfNotNull(List<T> list, T newItem)
        {
            // For value types this never returns early.
            if (newItem == null)
                return;

            list.Add(newItem);
        }

        public static List<int> FindAllIndex(List<T> list, Predicate<T> match)
        {
            List<int> result = new List<int>();
            int index = 0;
            int matchIndex;

            // Searching resumes one past each match; a start equal to Count is valid and returns
            // -1, ending the loop. [x,y,x] matching x gives [0,2].
            while ((matchIndex = list.FindIndex(index, match)) >= 0)
            {
                result.Add(matchIndex);
                index = matchIndex + 1;
            }

            return result;
        }

        public static ICollection<T> SetDifference(ICollection<T> a, ICollection<T> b)
        {
            var result = new List<T>();
            // Duplicates in a are kept; b is only probed.
            foreach (var item in a)
                if (!b.Contains(item))
                    result.Add(item);
            return result;
        }

        public static void RemoveRange(List<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
                list.Remove(item);
        }

        public static void AddRange(ConcurrentBag<T> bag, IEnumerable<T> items)
        {
            foreach (var item in items)
                bag.Add(item);
        }
    }
}
