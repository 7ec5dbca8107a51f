using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Norlania.Library.Converters;

namespace Norlania.Library.DataTypes
{
    /// <summary>
    /// String helpers, most of them extension methods.
    /// </summary>
    public static class StringTools
    {
        private const string _alfaNumericCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        #region Start, end and parts

        /// <summary>
        /// Removes prefix from the start of str when str starts with it (ordinal); otherwise str
        /// comes back unchanged.
        /// </summary>
        public static string RemoveStart(this string str, string prefix)
        {
            if (str == null || string.IsNullOrEmpty(prefix) || !str.StartsWith(prefix, StringComparison.Ordinal))
            {
                return str;
            }
            return str.Substring(prefix.Length);
        }

        /// <summary>
        /// Removes suffix from the end of str when str ends with it (ordinal).
        /// </summary>
        public static string RemoveEnd(this string str, string suffix)
        {
            if (str == null || string.IsNullOrEmpty(suffix) || !str.EndsWith(suffix, StringComparison.Ordinal))
            {
                return str;
            }
            return str.Substring(0, str.Length - suffix.Length);
        }

        /// <summary>
        /// The last n characters, or the whole string when it is shorter.
        /// </summary>
        public static string GetEnd(this string str, int n)
        {
            return str == null || str.Length <= n ? str : str.Substring(str.Length - n);
        }

        public static string CutStringOnMaxLength(this string str, int maxLength)
        {
            return str == null || str.Length <= maxLength ? str : str.Substring(0, maxLength);
        }

        /// <summary>
        /// Cut or padded on the right with spaces to exactly length characters.
        /// </summary>
        public static string FixedLength(this string str, int length)
        {
            return (str ?? string.Empty).CutStringOnMaxLength(length).PadRight(length);
        }

        /// <summary>
        /// Padded on the left with padChar to minLength; a longer text keeps its last maxLength
        /// characters.
        /// </summary>
        public static string PadLeft(string str, int minLength, int maxLength, char padChar)
        {
            return (str ?? string.Empty).PadLeft(minLength, padChar).GetEnd(maxLength);
        }

        /// <summary>
        /// The last x digits of the text, other characters left out.
        /// </summary>
        public static string GetLastXDigits(string str, int x)
        {
            return StripAllNonDigits(str).GetEnd(x);
        }

        public static string TillFirstSpace(this string str)
        {
            if (str == null) { return null; }
            int index = str.IndexOf(' ');
            return index < 0 ? str : str.Substring(0, index);
        }

        /// <summary>
        /// The text before the last dot ("file.name.pdf" gives "file.name"), or the whole text.
        /// </summary>
        public static string TillLastDot(this string str)
        {
            int index = str.LastIndexOf('.');
            return index < 0 ? str : str.Substring(0, index);
        }

        /// <summary>
        /// The folder part of a path: the text before the last '\' or '/'.
        /// </summary>
        public static string TillLastDirectorySeperator(this string str)
        {
            int index = str.LastIndexOfAny(new[] { '\\', '/' });
            return index < 0 ? str : str.Substring(0, index);
        }

        /// <summary>
        /// The name part of a path: the text after the last '\' or '/'.
        /// </summary>
        public static string FromLastDirectorySeperator(this string str)
        {
            int index = str.LastIndexOfAny(new[] { '\\', '/' });
            return index < 0 ? str : str.Substring(index + 1);
        }

        public static int CountChar(this string str, char c)
        {
            return str.Count(x => x == c);
        }

        public static int NumberOfLines(string text)
        {
            return string.IsNullOrEmpty(text) ? 1 : text.Replace("\r\n", "\n").Split('\n', '\r').Length;
        }

        /// <summary>
        /// Sets array[index] only when index lies inside the array.
        /// </summary>
        public static void SetValueIfInBound<T>(T[] array, int index, T value)
        {
            if (array != null && index >= 0 && index < array.Length)
            {
                array[index] = value;
            }
        }

        #endregion

        #region Joining and enumerating

        /// <summary>
        /// Joins the parts that are not empty or white space.
        /// </summary>
        public static string JoinSkipEmpty(string separator, params string[] parts)
        {
            return JoinSkipEmpty((IEnumerable<string>)parts, separator);
        }

        public static string JoinSkipEmpty(this IEnumerable<string> parts, string separator)
        {
            return string.Join(separator, parts.Where(part => !string.IsNullOrWhiteSpace(part)));
        }

        /// <summary>
        /// "a, b and c": the items that are not empty, the last two joined by andWord.
        /// </summary>
        public static string CreateEnumerationText(this IEnumerable<string> items, string andWord)
        {
            List<string> list = items.Where(item => !string.IsNullOrWhiteSpace(item)).ToList();
            if (list.Count <= 1)
            {
                return list.FirstOrDefault() ?? string.Empty;
            }
            return string.Join(", ", list.Take(list.Count - 1)) + " " + andWord + " " + list[list.Count - 1];
        }

        /// <summary>
        /// Reads "{Name1=True,Name2=False}" into the dictionary; entries that don't parse are
        /// skipped.
        /// </summary>
        public static void LoadFromString(IDictionary<string, bool> dictionary, string str)
        {
            foreach (string entry in str.Trim().TrimStart('{').TrimEnd('}').Split(','))
            {
                int index = entry.LastIndexOf('=');
                if (index > 0 && bool.TryParse(entry.Substring(index + 1), out bool value))
                {
                    dictionary[entry.Substring(0, index)] = value;
                }
            }
        }

        #endregion

        #region Stripping and cleaning

        public static string StripAllSpaces(this string str)
        {
            return str?.Replace(" ", string.Empty);
        }

        public static string StripWhitespaces(this string str)
        {
            return str == null ? null : new string(str.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        public static string StripAllNonDigits(this string str)
        {
            return str == null ? string.Empty : new string(str.Where(c => c >= '0' && c <= '9').ToArray());
        }

        public static string StripAllNonAlphanumericChars(this string str)
        {
            return str == null ? string.Empty : new string(str.Where(char.IsLetterOrDigit).ToArray());
        }

        /// <summary>
        /// Runs of white space become one space, and the ends are trimmed.
        /// </summary>
        public static string CleanWhiteSpace(string str)
        {
            return str == null ? null : Regex.Replace(str, @"\s+", " ").Trim();
        }

        /// <summary>
        /// Runs of spaces become one space.
        /// </summary>
        public static string CleanDoubleSpaces(string str)
        {
            return str == null ? null : Regex.Replace(str, " {2,}", " ");
        }

        public static string ReplaceNewLines(this string str, string replacement)
        {
            return str?.Replace("\r\n", replacement).Replace("\n", replacement).Replace("\r", replacement);
        }

        /// <summary>
        /// Digits only, with a leading '+' written as "00", so that differently formatted numbers
        /// compare equal.
        /// </summary>
        public static string SanitizePhoneNumber(string phoneNumber)
        {
            if (phoneNumber == null) { return null; }
            string trimmed = phoneNumber.Trim();
            return (trimmed.StartsWith("+") ? "00" : string.Empty) + StripAllNonDigits(trimmed);
        }

        /// <summary>
        /// Spaces become no-break spaces, so the text is never wrapped.
        /// </summary>
        public static string MakeNoBreakString(string str)
        {
            return str?.Replace(' ', '\u00A0');
        }

        /// <summary>
        /// Escapes the characters that have a meaning in a vCard value: '\', ',', ';' and new lines.
        /// </summary>
        public static string SafeVcardString(this string str)
        {
            if (str == null) { return string.Empty; }
            return str.Replace("\\", "\\\\").Replace(",", "\\,").Replace(";", "\\;").ReplaceNewLines("\\n");
        }

        #endregion

        #region Replacing

        public static string MultiReplace(string str, IEnumerable<string> oldValues, string newValue)
        {
            foreach (string oldValue in oldValues)
            {
                str = str.Replace(oldValue, newValue);
            }
            return str;
        }

        public static string MultiReplaceCaseInsensitive(string str, IEnumerable<Tuple<string, string>> replacements)
        {
            foreach (Tuple<string, string> replacement in replacements)
            {
                str = Regex.Replace(str, Regex.Escape(replacement.Item1), replacement.Item2.Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
            return str;
        }

        /// <summary>
        /// Replaces each whole word that is a key of the dictionary by its value.
        /// </summary>
        public static string ReplaceWords(string str, IDictionary<string, string> words)
        {
            return Regex.Replace(str, @"\w+", match => words.TryGetValue(match.Value, out string value) ? value ?? string.Empty : match.Value);
        }

        /// <summary>
        /// Removes the given words (whole, ignoring case) from a text of space-separated words.
        /// </summary>
        public static string RemoveWords(string str, IEnumerable<string> words)
        {
            return string.Join(" ", str.Split(' ').Where(word => word.Length > 0 && !words.Contains(word, StringComparer.OrdinalIgnoreCase)));
        }

        #endregion

        #region Case

        public static string CapitalizeFirstLetter(this string str)
        {
            return string.IsNullOrEmpty(str) ? str : char.ToUpper(str[0]) + str.Substring(1);
        }

        public static string CapitalizeEveryFirstLetter(this string str)
        {
            return str == null ? null : Regex.Replace(str, @"\b\w", match => match.Value.ToUpper());
        }

        /// <summary>
        /// "DEN HAAG" gives "Den Haag", "'S-HERTOGENBOSCH" gives "'s-Hertogenbosch" and
        /// "ALPHEN AAN DEN RIJN" gives "Alphen aan den Rijn".
        /// </summary>
        public static string ConvertCityNameToSentenceCase(this string city)
        {
            if (string.IsNullOrEmpty(city)) { return city; }
            string[] lowerWords = { "aan", "den", "de", "der", "op", "bij", "in", "van", "het", "ter", "ten", "onder", "over", "en" };
            string result = Regex.Replace(city.ToLower(), @"[\p{L}\p{N}']+", match =>
            {
                string word = match.Value;
                if (word.StartsWith("'") || (match.Index > 0 && lowerWords.Contains(word)))
                {
                    return word;
                }
                return word.CapitalizeFirstLetter();
            });
            return result;
        }

        #endregion

        #region Searching

        public static string RemoveDiacritics(this string str)
        {
            if (str == null) { return null; }
            string decomposed = str.Normalize(NormalizationForm.FormD);
            var result = new StringBuilder(decomposed.Length);
            foreach (char c in decomposed)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    result.Append(c);
                }
            }
            return result.ToString().Normalize(NormalizationForm.FormC);
        }

        public static int IndexOfIgnoreCaseAndDiacritics(string value, string word, int startIndex)
        {
            if (value == null || word == null) { return -1; }
            return value.RemoveDiacritics().IndexOf(word.RemoveDiacritics(), startIndex, StringComparison.OrdinalIgnoreCase);
        }

        public static bool ContainsIgnoreCaseAndDiacritics(this string value, string word)
        {
            return IndexOfIgnoreCaseAndDiacritics(value, word, 0) >= 0;
        }

        public static bool StartsWithIgnoreCaseAndDiacritics(this string value, string start)
        {
            return value != null && start != null && value.RemoveDiacritics().StartsWith(start.RemoveDiacritics(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when every word occurs in value, ignoring case and diacritics.
        /// </summary>
        public static bool ContainsAllOf(string value, IEnumerable<string> words)
        {
            return value != null && words.All(word => value.ContainsIgnoreCaseAndDiacritics(word));
        }

        /// <summary>
        /// True when at least one word occurs in value, ignoring case and diacritics.
        /// </summary>
        public static bool ContainsOneOf(this string value, params string[] words)
        {
            return ContainsOneOf(value, (IEnumerable<string>)words);
        }

        public static bool ContainsOneOf(this string value, IEnumerable<string> words)
        {
            return value != null && words.Any(word => !string.IsNullOrEmpty(word) && value.ContainsIgnoreCaseAndDiacritics(word));
        }

        /// <summary>
        /// True when text starts or ends with one of the words as a whole word, ignoring case:
        /// "Stichting De Brug" and "De Brug stichting" for "Stichting".
        /// </summary>
        public static bool StartOrEndsWithWord(string text, IEnumerable<string> words)
        {
            if (string.IsNullOrWhiteSpace(text)) { return false; }
            string[] parts = text.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return words.Any(word =>
                string.Equals(parts[0], word, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(parts[parts.Length - 1], word, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The index of the last character before or at startIndex that is not a letter or
        /// digit, or -1.
        /// </summary>
        public static int LastIndexOfNonAlphanumericChar(string str, int startIndex)
        {
            for (int i = Math.Min(startIndex, str.Length - 1); i >= 0; i--)
            {
                if (!char.IsLetterOrDigit(str[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The index of word as a whole word (not inside another word) outside any parentheses,
        /// or -1. Used to find keywords such as FROM or AS in SQL.
        /// </summary>
        public static int IndexOfWordIgnoreParentheses(this string str, string word, StringComparison comparison)
        {
            int depth = 0;
            for (int i = 0; i <= str.Length - word.Length; i++)
            {
                char c = str[i];
                if (c == '(') { depth++; continue; }
                if (c == ')') { depth--; continue; }
                if (depth == 0 &&
                    string.Compare(str, i, word, 0, word.Length, comparison) == 0 &&
                    (i == 0 || !IsWordChar(str[i - 1])) &&
                    (i + word.Length == str.Length || !IsWordChar(str[i + word.Length])))
                {
                    return i;
                }
            }
            return -1;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        #endregion

        #region Testing characters and numbers

        /// <summary>
        /// a-z or A-Z.
        /// </summary>
        public static bool IsLatinLetter(this char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
        }

        /// <summary>
        /// True for a text of digits only (at least one).
        /// </summary>
        public static bool IsNumber(this string str)
        {
            return !string.IsNullOrEmpty(str) && str.All(c => c >= '0' && c <= '9');
        }

        /// <summary>
        /// The value of a digit character.
        /// </summary>
        public static int ToNumber(this char c)
        {
            return (int)char.GetNumericValue(c);
        }

        /// <summary>
        /// True for a number as NorlaniaTypeConverter.ToDecimal reads it: digits with at most one
        /// '.' or ',' as the decimal separator ("1234,56"), and an optional sign.
        /// </summary>
        public static bool IsDecimal(string str)
        {
            return !string.IsNullOrWhiteSpace(str) && Regex.IsMatch(str.Trim(), @"^[-+]?\d+([.,]\d+)?$");
        }

        public static bool IsNullOrEmptyOrWhiteSpace(this string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }

        #endregion

        #region SQL

        /// <summary>
        /// Letters a-z and A-Z, digits, spaces and the characters + , - . / _ # = stay as they are
        /// (so an encrypted "#encrypted#03#&lt;base64&gt;" value is stored as is); every
        /// other character (accented letters, quotes, other symbols) becomes a decimal entity such
        /// as "&amp;#235;". The result is safe between SQL quotes, and
        /// DecodeSqlSafeAsciiString gives the original back.
        /// </summary>
        public static string EncodeAsSqlSafeAsciiString(this string str)
        {
            if (str == null) { return null; }
            var result = new StringBuilder(str.Length);
            foreach (char c in str)
            {
                if (c.IsLatinLetter() || (c >= '0' && c <= '9') || c == ' ' || c == '_' || (c >= '+' && c <= '/') || c == '#' || c == '=')
                {
                    result.Append(c);
                }
                else
                {
                    result.Append("&#").Append((int)c).Append(';');
                }
            }
            return result.ToString();
        }

        public static string DecodeSqlSafeAsciiString(this string str)
        {
            return str == null ? null : NorlaniaTypeConverter.EntityRepresentationToString(str);
        }

        /// <summary>
        /// Splits an MS SQL script on its GO lines.
        /// </summary>
        public static string[] SplitSqlCommands(string script)
        {
            return Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase)
                .Where(command => !string.IsNullOrWhiteSpace(command))
                .ToArray();
        }

        #endregion

        public static string RandomAlfaNumericString(int length = 32)
        {
            var bytes = new byte[length];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return new string(bytes.Select(b => _alfaNumericCharacters[b % _alfaNumericCharacters.Length]).ToArray());
        }
    }

    public delegate void MethodOneArgument<T>(T arg);

    public delegate void MethodOneByRefArgument<T>(ref T arg);

    public delegate T FunctionZeroArguments<T>();
}
