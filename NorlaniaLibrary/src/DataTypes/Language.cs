using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Norlania.Library.DataTypes
{
    /// <summary>
    /// A language as stored in the database: the RFC 4646 tag of its LanguageAttribute. Unknown
    /// (the default) also stands for "no language chosen".
    /// </summary>
    public enum Language
    {
        [Language("X-unknown", "nl-NL")] Unknown = 0,
        [Language("nl", "nl-NL")] Dutch,
        [Language("en", "en-GB")] English,
        [Language("en-GB", "en-GB")] EnglishUnitedKingdom,
        [Language("en-US", "en-US")] EnglishUnitedStates,
        [Language("fr", "fr-FR")] French,
        [Language("de", "de-DE")] German,
        [Language("es", "es-ES")] Spanish,
        [Language("it", "it-IT")] Italian,
        [Language("nl-x-foreign", "nl-NL")] ForeignerDutchCommunication,
        [Language("en-x-foreign", "en-GB")] ForeignerEnglishCommunication,
        [Language("en-x-contract", "en-GB")] ForeignerDutchContract
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class LanguageAttribute : Attribute
    {
        public LanguageAttribute(string rfc4646, string cultureName)
        {
            RFC4646 = rfc4646;
            CultureName = cultureName;
        }

        public string RFC4646 { get; }
        public string CultureName { get; }
    }

    public class LanguageTools
    {
        private static readonly LanguageTools _instance = new LanguageTools();
        private readonly Dictionary<Language, LanguageAttribute> _attributes;

        private LanguageTools()
        {
            _attributes = Enum.GetValues(typeof(Language)).Cast<Language>().ToDictionary(
                language => language,
                language => typeof(Language).GetField(language.ToString()).GetCustomAttribute<LanguageAttribute>());
        }

        public static LanguageTools Instance => _instance;

        public LanguageAttribute GetLanguageAttribute(Language language)
        {
            return _attributes.TryGetValue(language, out LanguageAttribute attribute) ? attribute : null;
        }

        public string GetRFC4646(Language language)
        {
            return GetLanguageAttribute(language)?.RFC4646 ?? GetRFC4646(Language.Unknown);
        }

        public CultureInfo GetCulture(Language language)
        {
            return CultureInfo.GetCultureInfo(GetLanguageAttribute(language)?.CultureName ?? "nl-NL");
        }

        /// <summary>
        /// Tags compare case-insensitively. A tag that is not known as a whole is tried again
        /// without its last subtag ("nl-BE" gives Dutch); an empty or unknown tag gives Unknown.
        /// </summary>
        public Language GetLanguageByRFC4646(string rfc4646)
        {
            string tag = rfc4646?.Trim();
            while (!string.IsNullOrEmpty(tag))
            {
                foreach (KeyValuePair<Language, LanguageAttribute> pair in _attributes)
                {
                    if (string.Equals(pair.Value.RFC4646, tag, StringComparison.OrdinalIgnoreCase))
                    {
                        return pair.Key;
                    }
                }
                if (IsPrimaryLanguage(tag)) { break; }
                tag = StripLastSubtag(tag);
            }
            return Language.Unknown;
        }

        /// <summary>
        /// A tag with no subtags, such as "nl".
        /// </summary>
        public static bool IsPrimaryLanguage(string rfc4646)
        {
            return string.IsNullOrEmpty(rfc4646) || rfc4646.IndexOf('-') < 0;
        }

        /// <summary>
        /// "de-AT-x" gives "de-AT", and "de" stays "de".
        /// </summary>
        public static string StripLastSubtag(string rfc4646)
        {
            int index = rfc4646.LastIndexOf('-');
            return index < 0 ? rfc4646 : rfc4646.Substring(0, index);
        }

        /// <summary>
        /// "en-GB" gives "en".
        /// </summary>
        public static string GetPrimaryLanguage(string rfc4646)
        {
            int index = rfc4646.IndexOf('-');
            return index < 0 ? rfc4646 : rfc4646.Substring(0, index);
        }
    }
}
