using System;
using System.Collections.Generic;
using System.Linq;

namespace Norlania.Library.DataStructure
{
    /// <summary>
    /// Pairs of an id and its display text, in the order they were added, for pick lists.
    /// </summary>
    public class CoupleDataList
    {
        private readonly List<KeyValuePair<Guid, string>> _items = new List<KeyValuePair<Guid, string>>();

        public void Add(Guid id, string text)
        {
            _items.Add(new KeyValuePair<Guid, string>(id, text));
        }

        public IEnumerable<string> GetAllTextValues()
        {
            return _items.Select(item => item.Value);
        }

        /// <summary>
        /// The id of the first entry with this text, or Guid.Empty.
        /// </summary>
        public Guid GetId(string text)
        {
            return _items.FirstOrDefault(item => item.Value == text).Key;
        }

        public bool ContainsId(Guid id)
        {
            return _items.Any(item => item.Key == id);
        }

        /// <summary>
        /// The text of the entry with this id, or null.
        /// </summary>
        public string GetText(Guid id)
        {
            return _items.FirstOrDefault(item => item.Key == id).Value;
        }
    }
}
