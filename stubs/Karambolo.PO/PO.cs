// Stand-in for Karambolo.PO (the package is not served): a small reader of gettext PO files with
// the members that Internationalization.Translator calls (POParser.Parse, POParseResult,
// POCatalog.GetTranslation, POKey). Written from its caller, not from the package.
// Plural forms: a catalog with one form always uses it; otherwise form 0 is for n == 1 and
// form 1 for any other n (the rule of English and Dutch).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Karambolo.PO
{
    public struct POKey : IEquatable<POKey>
    {
        public POKey(string id, string pluralId = null, string contextId = null)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
            PluralId = pluralId;
            ContextId = contextId;
        }

        public string Id { get; }
        public string PluralId { get; }
        public string ContextId { get; }

        public bool Equals(POKey other)
        {
            return Id == other.Id && PluralId == other.PluralId && ContextId == other.ContextId;
        }

        public override bool Equals(object obj) => obj is POKey other && Equals(other);

        public override int GetHashCode() => (Id + "\u0004" + PluralId + "\u0004" + ContextId).GetHashCode();
    }

    public class POCatalog
    {
        private readonly Dictionary<POKey, IList<string>> _entries = new Dictionary<POKey, IList<string>>();

        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public int Count => _entries.Count;

        internal void Add(POKey key, IList<string> translations)
        {
            _entries[key] = translations;
        }

        /// <summary>
        /// The (first) translation of the key, or null when the catalog has no such entry.
        /// </summary>
        public string GetTranslation(POKey key)
        {
            return _entries.TryGetValue(key, out IList<string> translations) && translations.Count > 0 ? translations[0] : null;
        }

        /// <summary>
        /// The plural form of the key for count n, or null when the catalog has no such entry.
        /// </summary>
        public string GetTranslation(POKey key, int n)
        {
            if (!_entries.TryGetValue(key, out IList<string> translations) || translations.Count == 0)
            {
                return null;
            }
            // The Plural-Forms header is never read here. Karambolo.PO picks the form by that
            // header's expression, so for a language with more than two forms this stub returns
            // other strings.
            int index = translations.Count == 1 || n == 1 ? 0 : 1;
            return translations[index];
        }
    }

    public class POParseResult
    {
        internal POParseResult(POCatalog catalog, string error)
        {
            Catalog = catalog;
            Error = error;
        }

        public bool Success => Error == null;
        public POCatalog Catalog { get; }
        /// <summary>
        /// The first syntax error with its line number, or null.
        /// </summary>
        public string Error { get; }
    }

    public class POParser
    {
        private class Entry
        {
            public string Context, Id, PluralId;
            public SortedDictionary<int, string> Translations = new SortedDictionary<int, string>();
            public bool IsEmpty => Id == null && Context == null && Translations.Count == 0;
        }

        public POParseResult Parse(TextReader reader)
        {
            var catalog = new POCatalog();
            var entry = new Entry();
            Action<string> append = null;
            string line;
            int lineNumber = 0;
            try
            {
                while ((line = reader.ReadLine()) != null)
                {
                    lineNumber++;
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    if (line.StartsWith("\""))
                    {
                        if (append == null) { throw new FormatException("string without keyword"); }
                        append(Unquote(line));
                        continue;
                    }

                    int space = line.IndexOf(' ');
                    if (space < 0) { throw new FormatException("keyword without string"); }
                    string keyword = line.Substring(0, space);
                    string value = Unquote(line.Substring(space + 1).Trim());
                    // A msgctxt or msgid after a msgstr starts the next entry.
                    if ((keyword == "msgctxt" || keyword == "msgid") && entry.Translations.Count > 0)
                    {
                        AddEntry(catalog, entry);
                        entry = new Entry();
                    }
                    Entry current = entry;
                    switch (keyword)
                    {
                        case "msgctxt":
                            current.Context = value;
                            append = s => current.Context += s;
                            break;
                        case "msgid":
                            current.Id = value;
                            append = s => current.Id += s;
                            break;
                        case "msgid_plural":
                            current.PluralId = value;
                            append = s => current.PluralId += s;
                            break;
                        default:
                            int index = 0;
                            if (keyword.StartsWith("msgstr[") && keyword.EndsWith("]"))
                            {
                                index = int.Parse(keyword.Substring(7, keyword.Length - 8));
                            }
                            else if (keyword != "msgstr")
                            {
                                throw new FormatException("unknown keyword " + keyword);
                            }
                            current.Translations[index] = value;
                            append = s => current.Translations[index] += s;
                            break;
                    }
                }
                if (!entry.IsEmpty)
                {
                    AddEntry(catalog, entry);
                }
            }
            catch (FormatException ex)
            {
                return new POParseResult(null, "Line " + lineNumber + ": " + ex.Message);
            }
            return new POParseResult(catalog, null);
        }

        private static void AddEntry(POCatalog catalog, Entry entry)
        {
            if (entry.Id == null || entry.Translations.Count == 0)
            {
                throw new FormatException("entry without msgid or msgstr");
            }
            if (entry.Id.Length == 0 && entry.Context == null)
            {
                // The header entry: "Name: value" lines.
                foreach (string header in entry.Translations[0].Split('\n'))
                {
                    int colon = header.IndexOf(':');
                    if (colon > 0)
                    {
                        catalog.Headers[header.Substring(0, colon).Trim()] = header.Substring(colon + 1).Trim();
                    }
                }
                return;
            }
            catalog.Add(new POKey(entry.Id, entry.PluralId, entry.Context), new List<string>(entry.Translations.Values));
        }

        private static string Unquote(string quoted)
        {
            if (quoted.Length < 2 || quoted[0] != '"' || quoted[quoted.Length - 1] != '"')
            {
                throw new FormatException("string not in quotes");
            }
            var result = new StringBuilder();
            for (int i = 1; i < quoted.Length - 1; i++)
            {
                char c = quoted[i];
                if (c == '\\' && i + 1 < quoted.Length - 1)
                {
                    char next = quoted[++i];
                    switch (next)
                    {
                        case 'n': result.Append('\n'); break;
                        case 't': result.Append('\t'); break;
                        case 'r': result.Append('\r'); break;
                        default: result.Append(next); break;
                    }
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }
}
