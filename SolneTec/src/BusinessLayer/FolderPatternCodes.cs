/*
 * Defines bracketed placeholder tokens for folder and file-name templates and groups them into
 * lists per context. It substitutes the tokens with values from a client, a case, an invoice or
 * reminder sender, or a date. The list methods are lazy iterators; GetDocumentPatternList and
 * GetInvoiceOrReminderPatternList are built from the smaller lists. The case and letter overloads
 * finish through the date overload, so date tokens are always filled, and the letter overload also
 * creates the resulting folder on disk. GetRootFolder works on the fixed part of a template before
 * its first token, and Explanation gives Dutch help text for each token.
 */
using Norlania.Library.DataTypes;
using Internationalization;
using System.Collections.Generic;
using SolneTec.BusinessLayer.Entities;
using SolneTec.Modules.Documents;

namespace SolneTec.BusinessLayer
{
    public static class FolderPatternCodes
    {
        /// <summary>
        /// Each token ends with ']', so none is a substring of another. For example, "[CATNAAM]"
        /// does not contain "[CAT]" and "[JJJJ]" does not contain "[JJ]", so the Replace chains
        /// below can run in any order. Matching is ordinal and case-sensitive.
        /// </summary>
        public const string PATTERN_CASENAME = "[NAAM]";
        public const string PATTERN_CATEGORY_CODE = "[CAT]";
        public const string PATTERN_CATEGORY_NAME = "[CATNAAM]";
        public const string PATTERN_CASENUMBER = "[NUMMER]";
        public const string PATTERN_COMPANY = "[OND]";
        public const string PATTERN_LAWYER = "[ADV]";
        public const string PATTERN_RELATION = "[RELATIENAAM]";
        public const string PATTERN_TEMPLATE = "[SJABLOON]";

        public const string PATTERN_TIMESTAMP = "[DATUMTIJD]";
        public const string PATTERN_YEAR_4_DIGITS = "[JJJJ]";
        public const string PATTERN_YEAR_2_DIGITS = "[JJ]";
        public const string PATTERN_MONTH_2_DIGITS = "[MM]";
        public const string PATTERN_DAY_2_DIGITS = "[DD]";

        /// <summary>
        /// English aliases, which get the same values as the Dutch year and quarter tokens.
        /// </summary>
        public const string PATTERN_YEAR_ENG_4_DIGITS = "[YYYY]";
        public const string PATTERN_YEAR_ENG_2_DIGITS = "[YY]";
        public const string PATTERN_QUARTER = "[K]";
        public const string PATTERN_QUARTER_ENG = "[Q]";

        /// <summary>
        /// The combined list yields the template token first, then the client, case and date
        /// tokens.
        /// </summary>
        public static IEnumerable<string> GetDocumentPatternList()
        {
            yield return PATTERN_TEMPLATE;

            foreach (var pattern in GetClientPatternList())
            {
                yield return pattern;
            }
            foreach (var pattern in GetCasePatternList())
            {
                yield return pattern;
            }
            foreach (var pattern in GetDatePatternList())
            {
                yield return pattern;
            }
        }

        public static IEnumerable<string> GetClientPatternList()
        {
            yield return PATTERN_RELATION;
        }

        public static IEnumerable<string> GetCasePatternList()
        {
            yield return PATTERN_CASENAME;
            yield return PATTERN_CATEGORY_CODE;
            yield return PATTERN_CATEGORY_NAME;
            yield return PATTERN_CASENUMBER;
            yield return PATTERN_LAWYER;
        }

        public static IEnumerable<string> GetInvoiceOrReminderPatternList()
        {
            yield return PATTERN_COMPANY;
            yield return PATTERN_LAWYER;

            foreach (var pattern in GetDatePatternList())
            {
                yield return pattern;
            }
        }

        /// <summary>
        /// Also yields [OND], so every list built on this one offers the company token.
        /// </summary>
        public static IEnumerable<string> GetDatePatternList()
        {
            yield return PATTERN_TIMESTAMP;
            yield return PATTERN_YEAR_4_DIGITS;
            yield return PATTERN_YEAR_2_DIGITS;
            yield return PATTERN_MONTH_2_DIGITS;
            yield return PATTERN_DAY_2_DIGITS;
            yield return PATTERN_COMPANY;
            yield return PATTERN_QUARTER;
            yield return PATTERN_QUARTER_ENG;
            yield return PATTERN_YEAR_ENG_4_DIGITS;
            yield return PATTERN_YEAR_ENG_2_DIGITS;
        }

        /// <summary>
        /// A null client returns the input unchanged; otherwise a null template is treated as
        /// empty. A company contributes its CompanyName and a person their LastName.
        /// </summary>
        public static string ReplacePatternCodes(string stringWithCodes, Client c)
        {
            if (c == null)
            {
                return stringWithCodes;
            }
            return (stringWithCodes ?? string.Empty).Replace(PATTERN_RELATION, c.IsCompany ? c.CompanyName : c.LastName);
        }

        public static string ReplacePatternCodes(string stringWithCodes, Case c)
        {
            if (c == null)
            {
                return stringWithCodes;
            }
            // Each value is cleaned on its own with ReplaceInvalidFileNameChars, while the
            // finished string is cleaned as a whole with ReplaceInvalidPathNameChars.
            var nummer = Norlania.Library.PathTools.ReplaceInvalidFileNameChars(c.Number);
            // A missing company, employee or category becomes translated placeholder text instead
            // of an empty segment.
            var onderneming = c.Company == null ? I.T("(geen onderneming)") : Norlania.Library.PathTools.ReplaceInvalidFileNameChars(c.Company.ShortName);
            var medewerker = c.Employee == null ? I.T("(geen medewerker)") : Norlania.Library.PathTools.ReplaceInvalidFileNameChars(c.Employee.ShortName);
            var naam = Norlania.Library.PathTools.ReplaceInvalidFileNameChars(c.Name);
            var catcode = c.Category == null ? I.T("(geen categorie)") : Norlania.Library.PathTools.ReplaceInvalidFileNameChars(c.Category.Code);
            var catnaam = c.Category == null ? I.T("(geen categorie)") : Norlania.Library.PathTools.ReplaceInvalidFileNameChars(c.Category.Name);

            // Date tokens are filled with the current time after the case tokens, through the
            // DateTime overload.
            return Norlania.Library.PathTools.ReplaceInvalidPathNameChars(ReplacePatternCodes(
                stringWithCodes
                      .Replace(PATTERN_CASENUMBER, nummer)
                      .Replace(PATTERN_LAWYER, medewerker)
                      .Replace(PATTERN_COMPANY, onderneming)
                      .Replace(PATTERN_CASENAME, naam)
                      .Replace(PATTERN_CATEGORY_CODE, catcode)
                      .Replace(PATTERN_CATEGORY_NAME, catnaam),
                System.DateTime.Now));
        }

        /// <summary>
        /// Both [ADV] and [OND] take the sender's ShortName, and date tokens come from the letter's
        /// Date. The resulting path is created on disk if it does not exist yet, so this call has a
        /// file-system side effect. A null letter or a blank template is returned unchanged before
        /// any folder work.
        /// </summary>
        public static string ReplacePatternCodes(string stringWithCodes, ILetterObject invoiceOrReminder)
        {
            if (invoiceOrReminder == null)
            {
                return stringWithCodes;
            }
            if(string.IsNullOrWhiteSpace(stringWithCodes))
            {
                return stringWithCodes;
            }

            var result = stringWithCodes.Replace(PATTERN_LAWYER, invoiceOrReminder.Sender.ShortName);
            result = result.Replace(PATTERN_COMPANY, invoiceOrReminder.Sender.ShortName);

            result = ReplacePatternCodes(result, invoiceOrReminder.Date);
            result = Norlania.Library.PathTools.ReplaceInvalidPathNameChars(result);

            if(!FolderManagement.FolderExists(result))
            {
                FolderManagement.CreateFolder(result);
            }

            return Norlania.Library.PathTools.ReplaceInvalidPathNameChars(result);
        }

        /// <summary>
        /// [DATUMTIJD] becomes day-month-year_hour-minute-second, with two-digit parts, a
        /// four-digit year and a 24-hour clock. [JJJJ] and [YYYY] give the four-digit year, and
        /// [JJ] and [YY] its last two digits. [MM] and [DD] give the zero-padded month and day, and
        /// [K] and [Q] both take DateTools.GetQuarterNumber. A null template gives an empty string.
        /// </summary>
        public static string ReplacePatternCodes(string stringWithCodes, System.DateTime date)
        {
            return (stringWithCodes ?? string.Empty)
                         .Replace(PATTERN_TIMESTAMP, date.ToString("dd-MM-yyyy_HH-mm-ss"))
                         .Replace(PATTERN_YEAR_4_DIGITS, date.ToString("yyyy"))
                         .Replace(PATTERN_YEAR_2_DIGITS, date.ToString("yy"))
                         .Replace(PATTERN_YEAR_ENG_4_DIGITS, date.ToString("yyyy"))
                         .Replace(PATTERN_YEAR_ENG_2_DIGITS, date.ToString("yy"))
                         .Replace(PATTERN_MONTH_2_DIGITS, date.ToString("MM"))
                         .Replace(PATTERN_QUARTER, Norlania.Library.DataTypes.DateTools.GetQuarterNumber(date).ToString())
                         .Replace(PATTERN_QUARTER_ENG, Norlania.Library.DataTypes.DateTools.GetQuarterNumber(date).ToString())
                         .Replace(PATTERN_DAY_2_DIGITS, date.ToString("dd"));
        }

        /// <summary>
        /// Checks only the fixed part of the path before its first token.
        /// </summary>
        public static bool RootFolderExists(string path)
        {
            return FolderManagement.FolderExists(GetRootFolder(path));
        }

        /// <summary>
        /// Cuts the path at its first '[' and then applies TillLastDirectorySeperator, so
        /// "Archive\[JJJJ]\[NUMMER]" is first cut to "Archive\". A path without '[' is returned
        /// unchanged.
        /// </summary>
        public static string GetRootFolder(string path)
        {
            string rootFolder = path;
            if (rootFolder.Contains("["))
            {
                var index = rootFolder.IndexOf('[');
                rootFolder = rootFolder.Substring(0, index);
                rootFolder = rootFolder.TillLastDirectorySeperator();
            }

            return rootFolder;
        }

        /// <summary>
        /// Unknown codes, null included, give an empty string; Dutch tokens and their English
        /// aliases share one text.
        /// </summary>
        public static string Explanation(string code)
        {
            switch(code)
            {
                case PATTERN_CASENAME:
                    return "dossiernaam";
                case PATTERN_CATEGORY_CODE:
                    return "afkorting van dossiercategorie / rechtsgebied";
                case PATTERN_CATEGORY_NAME:
                    return "naam van dossiercategorie / rechtsgebied";
                case PATTERN_CASENUMBER:
                    return "dossiernummer";
                case PATTERN_COMPANY:
                    return "afkorting van de eigen onderneming";
                case PATTERN_LAWYER:
                    return "afkorting van de dossiereigenaar / advocaat";
                case PATTERN_RELATION:
                    return "naam van cliënt of relatie";
                case PATTERN_TEMPLATE:
                    return "naam van het sjabloon / bestand";
                case PATTERN_TIMESTAMP:
                    return "datum en tijd als DD-MM-JJJJ_uu-mm-ss";
                case PATTERN_YEAR_4_DIGITS:
                case PATTERN_YEAR_ENG_4_DIGITS:
                    return "jaar in vier cijfers";
                case PATTERN_YEAR_2_DIGITS:
                case PATTERN_YEAR_ENG_2_DIGITS:
                    return "jaar in twee cijfers";
                case PATTERN_MONTH_2_DIGITS:
                    return "maand in twee cijfers";
                case PATTERN_DAY_2_DIGITS:
                    return "dag van de maand in twee cijfers";
                case PATTERN_QUARTER:
                case PATTERN_QUARTER_ENG:
                    return "kwartaal (één cijfer)";
            }

            return string.Empty;
        }
    }
}
