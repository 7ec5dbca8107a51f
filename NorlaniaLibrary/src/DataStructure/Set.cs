/*
 * Keeps items in insertion order without duplicates by holding each item twice: a list for order,
 * copying and enumeration, and a hash set for membership. Every change must touch both so they
 * hold the same items.
 */
using System.Collections;
using System.Collections.Generic;

namespace Norlania.Library.DataStructure
{
    /// <summary>
    /// A collection without duplicates that keeps the order of insertion.
    /// </summary>
    public class Set<T> : ICollection<T>
    {
        private readonly List<T> _items = new List<T>();
        private readonly HashSet<T> _index = new HashSet<T>();

        /// <summary>
        /// Adds item unless the set already holds it.
        /// </summary>
        public void Add(T item)
        {
            // The hash set decides on duplicates, so an item already present keeps its first
            // place: adding b, a, b gives b, a.
            if (_index.Add(item))
            {
                _items.Add(item);
            }
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                Add(item);
            }
        }

        public bool Remove(T item)
        {
            // The list is searched only when the hash set held the item, so a missing item costs
            // no list scan.
            return _index.Remove(item) && _items.Remove(item);
        }

        public void Sort()
        {
            // Only the order changes here, so the hash set needs no update.
            _items.Sort();
        }

        public T[] ToArray()
        {
            return _items.ToArray();
        }

        /// <summary>
        /// The items in order, separated by separator.
        /// </summary>
        public string ToString(string separator)
        {
            return string.Join(separator, _items);
        }

        public void Clear()
        {
            _items.Clear();
            _index.Clear();
        }

        public bool Contains(T item) => _index.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public int Count => _items.Count;
        public bool IsReadOnly => false;
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
