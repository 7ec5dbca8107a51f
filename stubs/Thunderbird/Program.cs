// Plain stand-in for the Thunderbird mail program (a host program that can't run here), written
// from its caller SolneTec.Modules.ThunderbirdApp: "thunderbird.exe -compose "from='..',to='..',
// cc='..',bcc='..',subject='..',message='<html file>',attachment='<path>,<path>'"". Instead of a
// compose window it keeps the composed mail as an .eml file in the "Drafts" folder of its data
// folder: env THUNDERBIRD_STANDIN_DIR, else %LOCALAPPDATA%/ThunderbirdStandIn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using MimeKit;

namespace ThunderbirdStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int compose = Array.IndexOf(args, "-compose");
            if (compose < 0 || compose + 1 >= args.Length)
            {
                Console.Error.WriteLine("Thunderbird stand-in: only -compose \"field='value',...\" is supported.");
                return 1;
            }

            var fields = new Dictionary<string, string>();
            // Only the seven fields read below are used; other Thunderbird compose fields, such as
            // body or format, are parsed here and then dropped.
            foreach (Match match in Regex.Matches(args[compose + 1], @"(\w+)='([^']*)'"))
                fields[match.Groups[1].Value] = match.Groups[2].Value;

            var message = new MimeMessage();
            AddAddresses(message.From, fields, "from");
            AddAddresses(message.To, fields, "to");
            AddAddresses(message.Cc, fields, "cc");
            AddAddresses(message.Bcc, fields, "bcc");
            message.Subject = Field(fields, "subject");

            var body = new BodyBuilder();
            string htmlFile = Field(fields, "message");
            if (htmlFile.Length > 0)
                body.HtmlBody = File.ReadAllText(htmlFile);
            foreach (string path in Field(fields, "attachment").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                body.Attachments.Add(path);
            message.Body = body.ToMessageBody();

            string dataFolder = Environment.GetEnvironmentVariable("THUNDERBIRD_STANDIN_DIR");
            if (string.IsNullOrEmpty(dataFolder))
                dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ThunderbirdStandIn");
            string drafts = Path.Combine(dataFolder, "Drafts");
            Directory.CreateDirectory(drafts);
            message.WriteTo(Path.Combine(drafts, DateTime.Now.ToString("yyyyMMdd-HHmmss-") + Guid.NewGuid().ToString("N") + ".eml"));
            return 0;
        }

        private static string Field(Dictionary<string, string> fields, string name)
        {
            return fields.TryGetValue(name, out string value) ? value : string.Empty;
        }

        private static void AddAddresses(InternetAddressList list, Dictionary<string, string> fields, string name)
        {
            string value = Field(fields, name);
            if (value.Length > 0)
                list.AddRange(InternetAddressList.Parse(value));
        }
    }
}
