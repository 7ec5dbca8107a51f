/*
 * Shared helpers for duration formatting, launching companion executables and money display.
 * Duration output follows a time-notation setting that is read from configuration once and then
 * cached. Both launch methods initialise the local configuration and find the executable with
 * GetFullPath. They then build a command line whose quoted values pass through EscapeArgument and
 * start the process. If no executable is found, they show a translated message and stop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using TimeNotation = SolneTec.BusinessLayer.Configuration.TimeNotation;
using SolneTec.CommandLineArguments;

namespace SolneTec
{
    public static class GlobalMethods
    {
        /// <summary>
        /// A single instance shared by the whole application, so connections are reused instead of
        /// a client being created per request.
        /// </summary>
        public static readonly HttpClient HttpClient = new HttpClient();

        /// <summary>
        /// Null until first read. The setting is then read once with default 1 and cast to the
        /// enum, so later configuration changes are not seen while the process runs.
        /// </summary>
        private static TimeNotation? _timeNotation = null;
        private static TimeNotation TimeNotation
        {
            get
            {
                if (!_timeNotation.HasValue)
                {
                    _timeNotation = (TimeNotation)Configuration.Instance.GetSettingAsInteger("ActivityTimeNotation", 1);
                }

                return _timeNotation.Value;
            }
        }

        /// <summary>
        /// Null until some caller assigns it.
        /// </summary>
        public static SolneTec.BusinessLayer.Entities.User CurrentUser
        {
            set;
            get;
        }

        public static string FormatDuration(int minutes)
        {
            return FormatDuration(minutes, TimeNotation);
        }

        /// <summary>
        /// A value not covered by the switch, such as a configuration integer outside the enum's
        /// members, yields an empty string.
        /// </summary>
        public static string FormatDuration(int minutes, TimeNotation timeNotation)
        {
            string result = string.Empty;
            switch (timeNotation)
            {
                case TimeNotation.Digital:
                    result = minutes.MinutesToDigitalClock();
                    break;
                case TimeNotation.OneDecimal:
                    result = minutes.MinutesToOneDecimalClock();
                    break;
                case TimeNotation.TwoDecimals:
                    result = minutes.MinutesToTwoDecimalClock();
                    break;
            }

            return result;
        }

        /// <summary>
        /// Uses the same cached notation as FormatDuration, so the mask matches the text it
        /// produces; decimal masks use a comma, and an unknown notation yields an empty mask.
        /// </summary>
        public static string GetDurationFormatString()
        {
            string result = string.Empty;
            switch (TimeNotation)
            {
                case TimeNotation.Digital:
                    result = "##:##"; // alleen ## werkt niet! moet 2 tekens integers...
                    break;
                case TimeNotation.OneDecimal:
                    result = "#,#";
                    break;
                case TimeNotation.TwoDecimals:
                    result = "#,##";
                    break;
            }

            return result;
        }

        /// <summary>
        /// A 64-bit process (8-byte pointers) or a 32-bit process under WOW64, which sets
        /// PROCESSOR_ARCHITEW6432, reads the x86 folder variable. Otherwise plain ProgramFiles is
        /// used. Either variable can be missing and return null.
        /// </summary>
        public static string ProgramFilesx86()
        {
            if (8 == IntPtr.Size
                || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
            {
                return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }

            return Environment.GetEnvironmentVariable("ProgramFiles");
        }

        /// <summary>
        /// In a 32-bit process on 64-bit Windows this variable also points to the x86 folder, so
        /// both search paths in GetFullPath can name the same place.
        /// </summary>
        public static string ProgramFiles()
        {
            return Environment.GetEnvironmentVariable("ProgramFiles");
        }


        public static void StartStopwatch()
        {
            StartStopwatch(null, null, null, StopwatchFormSizeMode.Basic);
        }

        public static void StartStopwatch(SolneTec.BusinessLayer.Entities.Client client, SolneTec.BusinessLayer.Entities.Case selectedCase, string description, StopwatchFormSizeMode sizeMode = StopwatchFormSizeMode.Basic)
        {
            // A null case becomes Guid.Empty, which leaves out the /case argument.
            StartStopwatch(client, selectedCase?.Id ?? Guid.Empty, description, sizeMode);
        }

        public static void StartStopwatch(SolneTec.BusinessLayer.Entities.Client client, Guid caseId, string description, StopwatchFormSizeMode sizeMode = StopwatchFormSizeMode.Basic)
        {
            // Must run before ConfigFileExists and ConfigFile are read below.
            LocalConfig.Instance.Init(DataCommandFactory.Instance);

            (bool exeFound, string fullPath) = GetFullPath("IxmemexStopwatch.exe");
            if (!exeFound)
            {
                MessageBox.Show(Internationalization.I.T("Ixmemex Stopwatch is niet gevonden. Update Ixmemex om Ixmemex Stopwatch opnieuw te installeren."), Internationalization.I.T("Stopwatch niet gevonden"));
                return;
            }

            string arguments = string.Empty;
            // Passes the config only when the file exists; StartSaveActivity instead checks only
            // that the path is non-empty.
            if (LocalConfig.Instance.ConfigFileExists())
            {
                arguments += " /config \"" + LocalConfig.Instance.ConfigFile + "\"";
            }

            if (caseId != Guid.Empty)
            {
                arguments += " /case " + caseId;
            }

            // The enum is sent as its integer value.
            arguments += " /windowmode "+((int)sizeMode);

            string fullDescription = description;
            // A client name is appended only when the description is non-blank, a client is given
            // and a case is set. The case-role name is preferred, then the company full name, then
            // the person's full name. For example, "overleg" for a company client with no case
            // link becomes "overleg " plus CompanyFullName.
            if (!string.IsNullOrWhiteSpace(description) && client != null && caseId != Guid.Empty)
            {
                CaseClient caseClient = CaseClient.GetByClientAndCaseId(client.Id, caseId);
                string clientName;
                if (caseClient != null)
                {
                    clientName = caseClient.Role.Name;
                }
                else if (client.IsCompany)
                {
                    clientName = client.CompanyFullName;
                }
                else 
                { 
                    clientName = client.FullName;
                }

                fullDescription += " "+ clientName;
            }

            // A blank description sends no /description at all, even when a client was given.
            if (!string.IsNullOrWhiteSpace(description))
            {
                arguments += " /description \"" + EscapeArgument(fullDescription) + "\"";
            }

            Process.Start(fullPath, arguments);
        }

        /// <summary>
        /// Activiteit opslaan in Ixmemex
        /// </summary>
        public static void StartSaveActivity(Guid selectedCaseId = default(Guid), string description = "behandelen e-mail", int duration = 0, Guid tijdschrijfgroepId = default(Guid), string memo = null)
        {
            LocalConfig.Instance.Init(DataCommandFactory.Instance);

            (bool exeFound, string fullPath) = GetFullPath("IxmemexClient.exe");
            if (!exeFound)
            {
                MessageBox.Show(Internationalization.I.T("Ixmemex is niet gevonden."), Internationalization.I.T("Ixmemex niet gevonden"));
                return;
            }

            string arguments = string.Empty;
            if (selectedCaseId != Guid.Empty)
            {
                arguments += " /case " + selectedCaseId;
            }
            if (description != null)
            {
                arguments += " /description \"" + EscapeArgument(description) + "\"";
            }
            if (duration > 0)
            {
                arguments += string.Format(" /duration {0}", duration);
            }
            if (tijdschrijfgroepId != Guid.Empty)
            {
                arguments += string.Format(" /tijdschrijfgroep {0}", tijdschrijfgroepId);
            }
            if (!string.IsNullOrWhiteSpace(memo))
            {
                // Newlines become a literal backslash-n, so the memo stays a single quoted
                // argument.
                arguments += " /memo \"" + EscapeArgument(memo.ReplaceNewLines("\\n")) + "\"";
            }
            arguments += " /newActivity";
            if (!string.IsNullOrEmpty(LocalConfig.Instance.ConfigFile))
            {
                arguments += " /config \"" + LocalConfig.Instance.ConfigFile + "\"";
            }

            Process.Start(fullPath, arguments);
        }

        /// <summary>
        /// Follows the Windows command-line parsing rule. Backslashes before a quote are doubled
        /// and the quote is escaped, so a"b becomes a\"b. Trailing backslashes are doubled because
        /// the caller appends a closing quote, so C:\dir\ becomes C:\dir\\. A null value makes
        /// Regex.Replace throw.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(escaped, @"(\\+)$", @"$1$1");
        }

        /// <summary>
        /// Candidates, in order, are this assembly's folder, then the client subfolder under the
        /// x86 and then the plain Program Files folder. A null environment variable becomes an
        /// empty string, which turns that candidate into a relative path.
        /// </summary>
        private static (bool exeFound, string fullPath) GetFullPath(string exeName)
        {
            // Verschillende plaatsen overlopen waar de exe kan staan
            // eerst gewoon waar SolneTec staat
            // Daarna x86, dan 64 bit
            IEnumerable<string> paths = new List<string> { Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Path.Combine(ProgramFilesx86() ?? String.Empty, "IxmemexClient"), Path.Combine(ProgramFiles() ?? String.Empty, "IxmemexClient") }.Select(path => Path.Combine(path, exeName));

            // Alleen de eerste die gevonden wordt lanceren
            string fullPath = paths.FirstOrDefault(path => File.Exists(path));

            // The sequence is lazy, so File.Exists stops at the first hit; when nothing exists the
            // result is (false, null).
            return (fullPath != null, fullPath);
        }

        public static string MoneyToPrintableStringWithCurrencySymbol(decimal amount)
        {
            return MoneyToPrintableStringWithCurrencySymbol(amount, Language.Dutch);
        }

        public static string MoneyToPrintableStringWithCurrencySymbol(decimal amount, Language language)
        {
            // The non-breaking space keeps the symbol and the amount from wrapping apart;
            // ReplaceNoBreakSpace turns it back into a normal space.
            return Configuration.Instance.CurrencySymbol + "\u00A0" + amount.MoneyToPrintableString(language);
        }

        /// <summary>
        /// Replaces every U+00A0 in the string. A null string throws, because this is an instance
        /// call.
        /// </summary>
        public static string ReplaceNoBreakSpace(this string original)
        {
            return original.Replace('\u00A0', ' ');
        }
    }


}
