/*
 * Converts a turnover distribution, an amount per lawyer GUID, between a JSON array of
 * LawyerGUID/Amount objects and a dictionary. It can also negate every amount. The string form of
 * NegateDistribution parses, negates and serialises again, so malformed JSON comes back as an
 * empty array "[]".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SolneTec.BusinessLayer
{
    public static class FixedTurnoverLogic
    {
        public static IDictionary<Guid, decimal> DistributionFromJsonToDictionary(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new Dictionary<Guid, decimal>();
            }

            // Any failure gives an empty dictionary. That includes malformed JSON, a JSON "null"
            // (ToDictionary then gets null) and a LawyerGUID that appears twice (ToDictionary
            // throws on the duplicate key).
            try
            {
                return JsonConvert.DeserializeObject<IEnumerable<DistributionItem>>(json)
                    .ToDictionary(key => key.LawyerGUID, value => value.Amount);
            }
            catch
            {
                return new Dictionary<Guid, decimal>();
            }
        }

        public static string DistributionFromDictionaryToJson(IDictionary<Guid, decimal> dictionary)
        {
            // Null gives an empty string, while an empty dictionary serialises to "[]".
            if (dictionary == null)
            {
                return string.Empty;
            }

            return JsonConvert.SerializeObject(
                dictionary.Select(item => new DistributionItem { LawyerGUID = item.Key, Amount = item.Value }).ToList()
            );
        }

        public static string NegateDistribution(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return string.Empty;
            }
            // For example, an entry with Amount 12.5 comes back with Amount -12.5, and its
            // LawyerGUID is unchanged.
            return DistributionFromDictionaryToJson(NegateDistribution(DistributionFromJsonToDictionary(json)));
        }

        public static IDictionary<Guid, decimal> NegateDistribution(IDictionary<Guid, decimal> dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }

            // Builds a new dictionary, so the caller's dictionary keeps its original signs.
            return dictionary
                .ToDictionary(key => key.Key, value => -1 * value.Value);
        }

        private sealed class DistributionItem
        {
            public Guid LawyerGUID { get; set; }
            public decimal Amount { get; set; }
        }
    }
}
