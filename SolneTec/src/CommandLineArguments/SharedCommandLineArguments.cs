/*
 * Provides the options shared by all the programs. Only the config path and the language fall back
 * to defaults; the other values are read or parsed straight from the option text.
 */
using Norlania.Library.DataTypes;
using System;

namespace SolneTec.CommandLineArguments
{
    /// <summary>
    /// Typed access to the start-up options every Ixmemex program accepts; each value getter assumes
    /// its option is present, so check the matching Is...Set first.
    /// </summary>
    public class SharedCommandLineArguments : CommandLineArguments
    {
        private const string _configOption = "config";
        private const string _descriptionOption = "description";
        private const string _caseIdOption = "case";
        private const string _languageOption = "language";
        private const string _poFileOption = "pofile";

        public SharedCommandLineArguments(string[] arguments) : base(arguments)
        {
        }

        /// <summary>
        /// Without a config option, the path comes from LocalConfig's default location.
        /// </summary>
        public string PathConfigFile => ContainsOption(_configOption) ? GetStringValueForOption(_configOption) : LocalConfig.Instance.DefaultLocation;
        public bool IsDescriptionSet => ContainsOption(_descriptionOption);
        public string Description => GetStringValueForOption(_descriptionOption);
        /// <summary>
        /// The option is read as an RFC 4646 tag such as nl-NL; without it, the language is Dutch.
        /// </summary>
        public Language Language => ContainsOption(_languageOption) ? LanguageTools.Instance.GetLanguageByRFC4646(GetStringValueForOption(_languageOption)) : Language.Dutch;
        public bool IsCaseIdSet => ContainsOption(_caseIdOption);
        /// <summary>
        /// Guid.Parse throws if the value is not a valid GUID.
        /// </summary>
        public Guid CaseId => Guid.Parse(GetStringValueForOption(_caseIdOption));
        public bool IsPoFileSet => ContainsOption(_poFileOption);
        public string PoFile => GetStringValueForOption(_poFileOption);
    }
}
