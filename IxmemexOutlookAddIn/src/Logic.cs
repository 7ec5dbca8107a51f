using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;

namespace IxmemexOutlookAddIn
{
    /// <summary>
    /// The add-in's own lookups on the mails Outlook hands it.
    /// </summary>
    static class Logic
    {
        /// <summary>
        /// The cases whose clients have the sender or one of the recipients of the mails as e-mail
        /// address.
        /// </summary>
        public static IEnumerable<Case> GetAllCasesByEmailAddress(List<MailItem> mailItems)
        {
            var emailAddresses = new List<string>();
            foreach (MailItem mailItem in mailItems)
            {
                emailAddresses.Add(mailItem.SenderEmailAddress);
                emailAddresses.AddRange(mailItem.Recipients.Cast<Recipient>().Select(r => r.Address));
            }
            return CaseLogic.GetAllCasesByEmailAddress(emailAddresses.Where(a => !string.IsNullOrWhiteSpace(a)).Distinct());
        }
    }
}
