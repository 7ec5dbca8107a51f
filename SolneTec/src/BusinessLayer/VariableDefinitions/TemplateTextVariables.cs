/*
 * Supplies "t." template texts per language from XML files in the application's Templates folder.
 * Instances are cached per language code in a static dictionary. Each one loads its file lazily on
 * the first GetValue call; at that point an unset language falls back to Dutch, and a missing file
 * falls back to a shorter code. A key missing from a region-specific file is looked up again in
 * the parent language's instance, e.g. "nl-AN" falls back to "nl".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
	public class TemplateTextVariables : IPrintingVariableDefinition
	{
		private static IDictionary<string, TemplateTextVariables> _instanceDictionary = new Dictionary<string, TemplateTextVariables>();
        /// <summary>
        /// Read once per process: a setting value of 3 makes Dutch resolve to the "nl-AN" texts.
        /// </summary>
        private static bool _vatCuracao = 3 == Configuration.Instance.GetSettingAsInteger("InvoiceVatType", 0);
        private string _languageCode;
        private readonly string _undefinedLanguageCode;
        private IDictionary<string, string> _dictionary;

		/// <summary>
		/// Private, so instances are made only through GetInstance and then cached.
		/// </summary>
		private TemplateTextVariables()
		{
			_undefinedLanguageCode = LanguageTools.Instance.GetRFC4646(Language.Unknown);
		}

		public static TemplateTextVariables GetInstance(Language language)
		{
            string languageCode = LanguageTools.Instance.GetRFC4646(language);
            if (_vatCuracao && (language == Language.Dutch))
            {
                languageCode = "nl-AN";
            }
			return GetInstance(languageCode);
		}

        public static TemplateTextVariables GetInstance(string languageCode)
        {
            TemplateTextVariables instance;
            if (_instanceDictionary.TryGetValue(languageCode, out instance))
            {
                return instance;
            }
            instance = new TemplateTextVariables();
            // The file is not read here; that happens on the first GetValue.
            instance.LanguageCode = languageCode;
            _instanceDictionary.Add(languageCode, instance);
            return instance;
        }

		public string LanguageCode
		{
			get { return _languageCode; }
			set { _languageCode = value; }
		}

		public string GetValue(string variableName)
		{
			InitializeDictionary();
			if (!variableName.StartsWith("t."))
			{
				throw new ArgumentException("Wrong prefix in variable name. The name should start with 't.'", "variableName");
			}

			// Catches the bare "t.", which has the right prefix but no key.
			if (variableName.Length < 3)
			{
				throw new ArgumentException("Variable name is too short. The name should start with 't.'", "variableName");
			}

			string tag = variableName.Substring(2).ToLower(); // Remove the 't.'; keys are stored lower-case
			string returnValue;
			if (_dictionary.TryGetValue(tag, out returnValue))
			{
				return returnValue;
			}

		    // A key missing in a subtagged language is retried on the cached instance for the
		    // parent code, recursing down to a primary language; only then is the error text
		    // returned.
		    if (!LanguageTools.IsPrimaryLanguage(_languageCode))
		    {
		        return GetInstance(LanguageTools.StripLastSubtag(_languageCode)).GetValue(variableName);
		    }
		    return "ERROR: Unknown variable name '" + variableName + "'.";
		}

		public string Prefix
		{
			get { return "t"; }
		}

		private void InitializeDictionary()
		{
			if (_dictionary != null)
			{
				return;
			}

			// If no language code is set, use Dutch.
			if ((_languageCode == null) || (_languageCode.Length == 0) || _languageCode.Equals(_undefinedLanguageCode))
			{
                _languageCode = LanguageTools.Instance.GetRFC4646(Language.Dutch);
			}

            // Test if the complete language file exists
		    string languageFile = DetermineLanguageFileName();
            XmlDocument doc = new XmlDocument();

            // Load throws on malformed XML, and since the dictionary is still null the next call
            // tries again.
            doc.Load(languageFile);

			// Create a dictionary with all tags and texts, for faster lookup later.
			_dictionary = new Dictionary<string, string>(doc.DocumentElement.ChildNodes.Count);
			// Only direct children of the root named String that carry a Key attribute are kept,
			// matched case-insensitively; a key repeated after lower-casing makes Add throw.
			foreach (XmlNode node in doc.DocumentElement.ChildNodes)
			{
				if (node.Name.Equals("String", StringComparison.OrdinalIgnoreCase))
				{
					foreach (XmlAttribute attrib in node.Attributes)
					{
						if (attrib.Name.Equals("Key", StringComparison.OrdinalIgnoreCase))
						{
							_dictionary.Add(attrib.Value.ToLower(), node.InnerText);
						}
					}
				}
			}
		}

        private string DetermineLanguageFileName()
        {
            string templatePath = Path.Combine(GlobalVariables.AppPath, "Templates");
            string languageFile = Path.Combine(templatePath, _languageCode + ".xml");
            bool exists = File.Exists(languageFile);
            // Strips one subtag per pass until a file exists or the code is primary; e.g. "nl-AN"
            // with no nl-AN.xml becomes "nl". The stripped code is stored in _languageCode, so
            // this instance keeps it afterwards.
            while (!exists && !LanguageTools.IsPrimaryLanguage(_languageCode))
            {
                _languageCode = LanguageTools.StripLastSubtag(_languageCode);
                languageFile = Path.Combine(templatePath, _languageCode + ".xml");
                exists = File.Exists(languageFile);
            }

            if (!exists)
            {
                throw new FileNotFoundException("Language file not found.", languageFile);
            }

            return languageFile;
        }
	}
}
