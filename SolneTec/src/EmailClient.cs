/*
 * Defines the fixed set of mail-sending back ends as shared static instances, each known only by
 * its display name, and looks them up by that name. Equals isn't overridden, so callers compare
 * clients by reference; that works only because FromName returns these same instances.
 */
using System.Collections.Generic;
using System.Linq;

namespace SolneTec
{
    public class EmailClient
    {
        public string Name { get; private set; }

        public static IEnumerable<EmailClient> GetAll()
        {
            yield return MailKit;
            yield return MicrosoftNet;
            yield return MicrosoftOutlook;
            yield return Thunderbird;
        }

        /// <summary>
        /// Returns null when no name matches; the comparison is exact and case-sensitive.
        /// </summary>
        public static EmailClient FromName(string selectedItem)
        {
            return GetAll().SingleOrDefault(client => client.Name == selectedItem);
        }

        public override string ToString() => Name;

        // https://www.nuget.org/packages/MailKit
        public static EmailClient MailKit = new() { Name = "MailKit" };
        public static EmailClient MicrosoftNet = new() { Name = "Microsoft .Net" };
        public static EmailClient MicrosoftOutlook = new() { Name = "Microsoft Outlook" };
        //        Outlook is used through Interop

        public static EmailClient Thunderbird = new() { Name = "Thunderbird" };

        /// <summary>
        /// Static fields initialise in textual order, so MicrosoftNet is already set here; moving
        /// this line above it would leave the default null.
        /// </summary>
        public static EmailClient GetDefaultClient = MicrosoftNet;
        // Becomes the default DB value upon first start-up.
    }
}
