/*
 * Opens a compose window in the Thunderbird desktop client by starting its executable with one
 * -compose argument. That argument is built from the sender, recipients, subject, HTML body and
 * attachments set on the instance. The executable is the first existing file among the registry
 * app path and two fixed install folders, and IsInstalled checks the same list. Callers fill the
 * properties or use the Add methods, then call Start, which builds the argument string at that
 * moment and writes the HTML body to a new temporary file.
 */
using Norlania.Library;
using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;

namespace SolneTec.Modules
{
    public class ThunderbirdApp
    {
        public void Start()
        {
            var info = new ProcessStartInfo()
            {
                FileName = GetThunderbirdExe(),
                Arguments = GetArguments()
            };

            var process = new Process() { StartInfo = info };
            process.Start();
        }

        public bool IsInstalled()
        {   
            return GetPossiblePaths().Any(path => File.Exists(path));
        }

        public string GetThunderbirdExe()
        {
            // First throws InvalidOperationException when no candidate exists, so call IsInstalled
            // before Start.
            return GetPossiblePaths().First(path => File.Exists(path));
        }

        IEnumerable<string> GetPossiblePaths()
        {
            // The registry path is tried first. A null result is simply skipped, because
            // File.Exists returns false for null.
            yield return WindowsRegister.GetAppPath("thunderbird.exe");
            yield return @"C:\Program Files\Mozilla Thunderbird\thunderbird.exe";
            yield return @"C:\Program Files (x86)\Mozilla Thunderbird\thunderbird.exe";
        }

        string GetArguments()
        {
            // The whole key='value' list is wrapped in double quotes as a single argument.
            return $"-compose \"{GetComposeArguments()}\"";
        }

        string GetComposeArguments()
        {
            var dict = new Dictionary<string, string>()
            {
                { "from", GetFromArgumentString() },
                { "to", MailAddressCollectionToArgumentString(To) },
                { "cc", MailAddressCollectionToArgumentString(Cc) },
                { "bcc", MailAddressCollectionToArgumentString(Bcc) },
                { "subject", GetSubjectArgumentString() },
                { "message", GetMessageArgumentString() },
                { "attachment", GetArgumentString() },
            };

            // Entries with blank values are dropped, and each remaining entry becomes key='value',
            // joined by commas. The message entry is a file path and so is always kept.
            var validated = dict.Where(pair => !String.IsNullOrWhiteSpace(pair.Value));
            var composedArgs = validated.Select(pair => $"{pair.Key}='{pair.Value}'");
            var joinedArgs = StringTools.JoinSkipEmpty(composedArgs, ",");

            return joinedArgs;
        }

        string MailAddressCollectionToArgumentString(MailAddressCollection mailAddresses)
        {
            if (mailAddresses == null)
            {
                return "";
            }
            else
            {
                // Several recipients in one field are joined by commas inside that field's single
                // quotes.
                return StringTools.JoinSkipEmpty(mailAddresses.Select(address => address.Address), ",");
            }
        }

        private string GetSubjectArgumentString()
        {
            if (Subject == null)
            {
                return "";
            }
            else
            {
                // Newlines and both quote characters become spaces, since a quote would end the
                // quoted value or the whole argument.
                return StringTools.ReplaceNewLines(this.Subject, " ")
                                  .Replace('\'', ' ')
                                  .Replace('"', ' ');
            }
        }

        string GetFromArgumentString()
        {
            if (String.IsNullOrWhiteSpace(From))
            {
                return "";
            }

            // MailAddress accepts a display-name form and keeps only the address part. An
            // unparsable From throws FormatException.
            return new MailAddress(From).Address;
        }

        string GetMessageArgumentString()
        {
            // A new temporary file is created on every call, and the compose window loads the body
            // from its path.
            var htmlFilePath = PathTools.CreateTempFile(".html");
            File.WriteAllText(htmlFilePath, HtmlBody);
            return htmlFilePath; // Should use a .html file
        }

        string GetArgumentString()
        {
            if (AttachmentPaths == null)
            {
                return "";
            }
            else
            {
                // Paths to files that do not exist are left out without any error.
                var validPaths = AttachmentPaths.Where(path => File.Exists(path));
                return StringTools.JoinSkipEmpty(validPaths, ",");
            }
        }

        public string From { get; set; }
        public MailAddressCollection To { get; set; }
        public MailAddressCollection Cc { get; set; }
        public MailAddressCollection Bcc { get; set; }
        public string Subject { get; set; }
        public string HtmlBody { get; set; }

        /// <summary>
        /// Starts as an empty list, so callers can add attachments without a null check.
        /// </summary>
        public List<string> AttachmentPaths { get; set; } = new List<string>();

        /// <summary>
        /// Blank input is ignored, and the collection is created on first use.
        /// MailAddressCollection.Add parses the string and throws FormatException when it is not a
        /// valid address.
        /// </summary>
        public void AddTo(string address)
        {
            if (String.IsNullOrWhiteSpace(address))
            {
                return;
            }

            if (To == null)
            {
                To = new MailAddressCollection();
            }

            To.Add(address);
        }

        /// <summary>
        /// Same rules as AddTo, applied to the Cc list.
        /// </summary>
        public void AddCc(string address)
        {
            if (String.IsNullOrWhiteSpace(address))
            {
                return;
            }

            if (Cc == null)
            {
                Cc = new MailAddressCollection();
            }

            Cc.Add(address);
        }

        /// <summary>
        /// Same rules as AddTo, applied to the Bcc list.
        /// </summary>
        public void AddBcc(string address)
        {
            if (String.IsNullOrWhiteSpace(address))
            {
                return;
            }

            if (Bcc == null)
            {
                Bcc = new MailAddressCollection();
            }

            Bcc.Add(address);
        }
    }
}
