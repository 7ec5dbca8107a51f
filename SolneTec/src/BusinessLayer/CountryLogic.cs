/*
 * Resolves free-text country input or two-letter codes to Country records and formats postal
 * addresses per country. The records are loaded once from an embedded JSON resource. Every public
 * lookup first calls Initialize, which on first use fills two dictionaries, one by upper-case code
 * and one by sanitized writing; later calls reuse them. GetCountry tries a bare code, then a
 * trailing "[XX]" code, then a sanitized name, and otherwise builds an ad-hoc Country from the
 * input. The NL entry is the default country: it is returned for blank input and decides whether
 * FormatAddress adds a country line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.Library.DataTypes;
using Newtonsoft.Json;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer
{
    public static class CountryLogic
    {
        /// <summary>
        /// Keyed by the SanitizeWriting form of each Writings entry; Initialize also checks this
        /// field to know whether loading has already happened.
        /// </summary>
        private static Dictionary<string, Country> _countriesByWriting = null;
        private static Dictionary<string, Country> _countriesByCode = null;
        /// <summary>
        /// Stays null if the resource has no entry whose code is NL.
        /// </summary>
        private static Country _defaultCountry = null;
        private static readonly string _defaultCountryCode = "NL";

        public class Country
        {
            private string _code;
            public string Full;
            public string Postal;
            public List<string> Writings;
            public List<string> Address;

            public List<string> States;
            public string StateLabel;
            public string Code
            {
                get { return _code; }
                // Upper-casing here makes JSON codes such as "nl" match the upper-case keys used
                // by the lookups and by IsDefaultCountry.
                set { _code = value.ToUpper(); }
            }

            public string Short
            {
                // The first writing serves as the short name, so every Country needs at least one
                // entry in Writings.
                get { return Writings[0]; }
            }

            public bool IsDefaultCountry
            {
                get { return _defaultCountryCode.Equals(Code); }
            }

            /// <summary>
            /// Address holds template lines whose words street, nr, postcode, town and state are
            /// replaced through StringTools.ReplaceWords, with postal code, town and state
            /// upper-cased. Each line is trimmed and the lines are joined with newlines by
            /// JoinSkipEmpty. For any country other than the default, the Postal name is appended
            /// as a last line.
            /// </summary>
            public string FormatAddress(IAddress address)
            {
                var dictionary = new Dictionary<string, string>
                {
                    { "street", address.StreetName },
                    { "nr", address.HouseNumber },
                    { "postcode", address.PostalCode.ToUpper()},
                    { "town", address.City.ToUpper() },
                    { "state", address.State.ToUpper() }
                };

                // ToArray makes a new array, so the in-place edits below leave the template list
                // of the cached Country unchanged.
                var addressLines = Address.ToArray();
                for (int i = 0; i < addressLines.Length; i++) { addressLines[i] = StringTools.ReplaceWords(addressLines[i], dictionary).Trim(); }
                var formatted = StringTools.JoinSkipEmpty(Environment.NewLine, addressLines);

                if (IsDefaultCountry == false)
                {
                    formatted = formatted + Environment.NewLine + Postal;
                }
                return formatted;
            }
        }

        public static Country GetCountry(string writingOrCode)
        {
            Initialize();

            if (string.IsNullOrWhiteSpace(writingOrCode))
            {
                return _defaultCountry;
            }

            Country country;
            // Two-character input is tried as a code first, case-insensitively, so "be" finds the
            // BE entry; any other two-letter input falls through to the name lookup.
            if (writingOrCode.Length == 2 && _countriesByCode.TryGetValue(writingOrCode.ToUpper(), out country))
            {
                return country;
            }

            // Example: in "Belgium [BE]" the '[' is at 8 and the ']' at 11, which is 8 + 3, so
            // "BE" is looked up. An unknown code falls through to name matching.
            if (writingOrCode.EndsWith("]") && writingOrCode.Contains("["))
            {
                var last = writingOrCode.LastIndexOf('[');
                if (writingOrCode.LastIndexOf(']') == last + 3) // exactly two chars between brackets
                {
                    var codeBetweenBrackets = writingOrCode.Substring(last + 1, 2);
                    if (_countriesByCode.TryGetValue(codeBetweenBrackets.ToUpper(), out country))
                    {
                        return country;
                    }
                }
            }

            // This is the same sanitization Initialize applies to the index keys, so both sides
            // are compared in one form.
            var sanitizedwriting = SanitizeWriting(writingOrCode);
            if (_countriesByWriting.TryGetValue(sanitizedwriting, out country))
            {
                return country;
            }

            // With no match, an ad-hoc Country is built that has an empty code, the input as its
            // name, an upper-cased postal line and a two-line street/town template. It is not
            // added to the cache, and its empty code makes FormatAddress treat it as a foreign
            // country.
            return new Country() { Code = string.Empty, Full = writingOrCode, Postal = writingOrCode.ToUpper(), Writings = new List<string>() { writingOrCode }, Address = new List<string>() { "street nr", "postcode town" } };
        }

        public static Dictionary<string, Country> GetAllCountries()
        {
            Initialize();
            // Returns the cached by-code dictionary itself, keyed by upper-case code.
            return _countriesByCode;
        }

        public static Country DefaultCountry
        {
            get
            {
                Initialize();
                return _defaultCountry;
            }
        }

        /// <summary>
        /// Lazy loader called by every public entry point before it reads the dictionaries.
        /// </summary>
        private static void Initialize()
        {
            if (_countriesByWriting != null)
            {
                return;
            }

            var json = Tools.StringFromEmbeddedResourse("SolneTec.BusinessLayer.countries.json");
            var countryList = JsonConvert.DeserializeObject<List<Country>>(json);

            _countriesByWriting = new Dictionary<string, Country>();
            _countriesByCode = new Dictionary<string, Country>();

            foreach (var country in countryList)
            {
                if (_defaultCountryCode.Equals(country.Code))
                {
                    _defaultCountry = country;
                }
                // Dictionary.Add throws on a duplicate code in the resource.
                _countriesByCode.Add(country.Code, country);

                var sanitizedWritings = country.Writings.Select(w => SanitizeWriting(w));

                foreach (var sanitizedWriting in sanitizedWritings)
                {
                    // When two countries share a sanitized writing, the one listed first in the
                    // JSON keeps it.
                    if (!_countriesByWriting.ContainsKey(sanitizedWriting))
                    {
                        _countriesByWriting.Add(sanitizedWriting, country);
                    }
                }
            }
        }

        private static string SanitizeWriting(string writing)
        {
            var sanitizedWriting = writing;

            // A bracketed suffix is cut off together with the character before '['. For example,
            // "Belgium [BE]" gives lastIndex 8, and Substring(0, 7) is "Belgium". A '[' at index 0
            // is left in place.
            var lastIndex = sanitizedWriting.LastIndexOf('[');
            if (lastIndex > 0)
            {
                sanitizedWriting = sanitizedWriting.Substring(0, lastIndex - 1);
            }

            sanitizedWriting = sanitizedWriting.RemoveDiacritics();
            sanitizedWriting = sanitizedWriting.StripAllNonAlphanumericChars();
            sanitizedWriting = sanitizedWriting.ToLower();
            return sanitizedWriting;
        }

        /// <summary>
        /// Resolves through GetCountry, so "nl" and "... [NL]" match, and blank input gives the
        /// default NL country.
        /// </summary>
        public static bool IsNetherlands(string country)
        {
            return IsNetherlands(CountryLogic.GetCountry(country));
        }

        public static bool IsNetherlands(CountryLogic.Country country)
        {
            // Ad-hoc countries from GetCountry have an empty code, so they give false here.
            return country.Code == "NL";
        }
    }

}
