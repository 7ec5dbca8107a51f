using System.Collections.Generic;
using System.Linq;

namespace Norlania.Library.DataStructure
{
    /// <summary>
    /// A dictionary with a pair of keys, as a matrix of rows (Key1) and columns (Key2).
    /// </summary>
    public interface IMatrixDictionary<K1, K2, V>
    {
        void Put(K1 key1, K2 key2, V value);
        V Get(K1 key1, K2 key2);
        bool Contains(K1 key1, K2 key2);
        IEnumerable<K1> Keys1 { get; }
        IEnumerable<K2> Keys2 { get; }
    }

    public class MatrixDictionary<K1, K2, V> : IMatrixDictionary<K1, K2, V>
    {
        private readonly Dictionary<K1, Dictionary<K2, V>> _rows = new Dictionary<K1, Dictionary<K2, V>>();

        public void Put(K1 key1, K2 key2, V value)
        {
            if (!_rows.TryGetValue(key1, out Dictionary<K2, V> row))
            {
                row = new Dictionary<K2, V>();
                _rows.Add(key1, row);
            }
            row[key2] = value;
        }

        /// <summary>
        /// The value at the two keys, or default(V) when none was put there.
        /// </summary>
        public V Get(K1 key1, K2 key2)
        {
            return _rows.TryGetValue(key1, out Dictionary<K2, V> row) && row.TryGetValue(key2, out V value) ? value : default;
        }

        public bool Contains(K1 key1, K2 key2)
        {
            return _rows.TryGetValue(key1, out Dictionary<K2, V> row) && row.ContainsKey(key2);
        }

        public IEnumerable<K1> Keys1 => _rows.Keys;

        public IEnumerable<K2> Keys2 => _rows.Values.SelectMany(row => row.Keys).Distinct();
    }
}
