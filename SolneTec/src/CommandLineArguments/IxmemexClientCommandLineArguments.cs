/*
 * Extends the shared start-up options with those for entering a new activity (date, duration, memo
 * and group), plus a license file path and a report list. Each getter reads and parses its value
 * again on every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneTec.CommandLineArguments
{
    public class IxmemexClientCommandLineArguments : SharedCommandLineArguments
    {
        private const string _newActivityOption = "newActivity";
        private const string _activityDate = "activityDate";
        private const string _activityDuration = "duration";
        private const string _activityMemo = "memo";
        private const string _activityTijdschrijfgroep = "tijdschrijfgroep";
        private const string _licenseFileExtension = ".urioslicense";
        private const string _report = "rapport";

        public IxmemexClientCommandLineArguments(string[] arguments) : base(arguments)
        {
        }

        public bool EnterNewActivity => ContainsOption(_newActivityOption);
        /// <summary>
        /// The license file is not a named option: any raw argument ending in the extension counts.
        /// PathLicenseFile takes the first such argument and throws if there is none.
        /// </summary>
        public bool ReadLicenseFile => _arguments.Any(argument => argument.EndsWith(_licenseFileExtension));
        public string PathLicenseFile => _arguments.First(argument => argument.EndsWith(_licenseFileExtension));
        public bool IsDurationSet => ContainsOption(_activityDuration);
        public int Duration => GetIntValueForOption(_activityDuration);
        public bool IsActivityDateSet => ContainsOption(_activityDate);
        public DateTime ActivityDate => GetDateTimeValueForOption(_activityDate);
        /// <summary>
        /// Guid.Parse throws on a malformed value.
        /// </summary>
        public Guid TijdschrijfgroepId => Guid.Parse(GetStringValueForOption(_activityTijdschrijfgroep));
        public bool IsTijdschrijfgroepSet => ContainsOption(_activityTijdschrijfgroep);
        public bool IsMemoSet => ContainsOption(_activityMemo);
        public string Memo => GetStringValueForOption(_activityMemo);
        /// <summary>
        /// The value is split on commas without trimming, so "a, b" yields "a" and " b"; an absent
        /// option yields an empty list.
        /// </summary>
        public List<string> Reports => ContainsOption(_report) ? GetStringValueForOption(_report).Split(',').ToList() : new List<string>();
    }
}
