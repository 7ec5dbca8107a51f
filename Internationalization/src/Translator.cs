/*
 * Translates Dutch source strings through a gettext PO catalog held in one static field.
 * SetLanguage or one of the Read methods must run first to fill that field. Every lookup falls
 * back to the Dutch text when no catalog is loaded or no translation is found.
 */
using Norlania.Library.DataTypes; 
using Karambolo.PO; 
using System;
using System.IO;
using System.Reflection;

namespace Internationalization 
{
    public static class Translator
    {
        /// <summary>
        /// Shared by all lookups; null means translation is off and the Dutch keys are returned
        /// unchanged.
        /// </summary>
        private static POCatalog _poCatalog;

        public static void SetLanguage(Language language)
        {
            switch (language)
            {
                // Dutch is the source language, so no catalog is loaded.
                case Language.Unknown:
                case Language.Dutch:
                    _poCatalog = null;
                    break;
                case Language.EnglishUnitedKingdom:
                case Language.EnglishUnitedStates:
                case Language.English:
                    ReadEmbeddedPoFile("en.po");
                    break;
                default:
                    throw new ArgumentException("Unsupported language.");
            }
        }

        public static void ReadPoFile(string fileName)
        {
            // Initialize the POCatalog with the specific .po file
            InitializePoCatalog(File.OpenText(fileName));
        }

        public static void ReadEmbeddedPoFile(string fileName)
        {
            // Initialize the POCatalog with the embedded .po file stream
            InitializePoCatalog(new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Internationalization.po." + fileName)));
        }

        public static void InitializePoCatalog(TextReader reader)
        {
            POParseResult result = new POParser().Parse(reader);

            // A failed parse clears any earlier catalog rather than keeping it.
            _poCatalog = result.Success ? result.Catalog : null;
        }

        public static string Translate(string dutch)
        {
            string english = _poCatalog?.GetTranslation(new POKey(dutch, null, null));
            // An empty or whitespace translation counts as missing, so the Dutch key is returned.
            if (!string.IsNullOrWhiteSpace(english))
                return english;

            return dutch;
        }

        public static string Translate(string dutch, params object[] args)
        {
            // Formatting happens after translation, so translated entries must keep the same
            // placeholders.
            return string.Format(Translate(dutch), args);
        }

        public static string TranslatePlural(string single, string plural, object arg)
        {
            if (_poCatalog != null)
            {
                // The count picks the plural form using the catalog's own plural rules.
                string english = _poCatalog.GetTranslation(new POKey(single, plural, null), Convert.ToInt32(arg));
                if (!string.IsNullOrWhiteSpace(english))
                    return english.Contains("{0}") ? string.Format(english, arg) : english;
            }

            // Fall back to Dutch strings
            string dutch = NumberTools.IsSingle(arg) ? single : plural;

            // With a catalog loaded, this looks up the chosen Dutch form again as a singular-only
            // key.
            return dutch.Contains("{0}") ? Translate(dutch, arg) : Translate(dutch);
        }
    }
}
