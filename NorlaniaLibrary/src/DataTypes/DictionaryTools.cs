/*
 * Extension helpers that merge, overwrite or accumulate entries in any IDictionary. Merging never
 * replaces an existing key, while AddOrUpdate always does. The summing helpers treat a missing key
 * as zero and return the new total.
 */
using System.Collections.Generic;

namespace Norlania.Library.DataTypes
{
	public static class DictionaryTools
	{
		public static void AddRange<Tkey, TValue>(this IDictionary<Tkey, TValue> dictionary, 
            IDictionary<Tkey, TValue> valuesToAdd)
		{
			foreach (var dictionaryEntry in valuesToAdd)
			{
				if (!dictionary.ContainsKey(dictionaryEntry.Key))
				{
					dictionary.Add(dictionaryEntry);
				}
			}
		}

		public static void AddRange<Tkey, TValue>(this IDictionary<Tkey, TValue> dictionary, 
            IEnumerable<KeyValuePair<Tkey, TValue>> valuesToAdd)
		{
			// Existing entries are kept. If valuesToAdd repeats a key, its first pair is added and
			// later ones are skipped, because the key is then present.
			foreach (var dictionaryEntry in valuesToAdd)
			{
				if (!dictionary.ContainsKey(dictionaryEntry.Key))
				{
					dictionary.Add(dictionaryEntry);
				}
			}
		}

        /// <summary>
        /// If the key already exists, it will be overwritten.
        /// </summary>
        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, 
            TKey key, TValue value)
        {
            if (dictionary.ContainsKey(key))
            {
                dictionary[key] = value;
            }
            else
            {
                dictionary.Add(key, value);
            }
        }

		public static decimal AddToSum<TKey>(this IDictionary<TKey, decimal> dictionary, TKey key, decimal value)
		{
			// Returns the running total: with the key absent, adding 5 stores 5, and adding 3
			// afterwards stores and returns 8.
			if (dictionary.ContainsKey(key))
			{
				dictionary[key] += value;
			}
			else
			{
				dictionary.Add(key, value);
			}
			return dictionary[key];
		}

		public static int AddToSum<TKey>(this IDictionary<TKey, int> dictionary, TKey key, int value)
		{
			if (dictionary.ContainsKey(key))
			{
				dictionary[key] += value;
			}
			else
			{
				dictionary.Add(key, value);
			}
			return dictionary[key];
		}

		/// <summary>
		/// Counts occurrences per key, so the first call for a key returns 1.
		/// </summary>
		public static int AddOne<TKey>(this IDictionary<TKey, int> dictionary, TKey key)
		{
			return dictionary.AddToSum(key, 1);
		}
	}
}
