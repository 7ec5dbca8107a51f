/*
 * Builds the text stating how a client receives an invoice or reminder. The text uses [%t.…%]
 * tokens rather than literal wording.
 */
using System;
using System.Net.Mail;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer
{
    public static class SendingMethodHelper
    {
        public static string GetSendingMethodStringForAddress(ILetterObject invoiceOrReminder)
        {
            string result = string.Empty;
            SendingMethodType sendingMethod = invoiceOrReminder.Client.SendingMethod;
            // Any sending method without a case below leaves the result as an empty string.
            switch (sendingMethod)
            {
                case SendingMethodType.SendByEmail:
                    MailAddressCollection emailTo = ILetterObjectLogic.GetEmailTo(invoiceOrReminder);
                    MailAddressCollection emailCc = ILetterObjectLogic.GetEmailCc(invoiceOrReminder);
                    result = string.Format("[%t.sendbyemailbillingemailaddress%] {0}", emailTo.ToString());
                    // The Cc line follows the To line and is added only when there is at least one
                    // Cc address.
                    if (emailCc.Count > 0)
                    {
                        result += Environment.NewLine;
                        result += string.Format("[%t.sendbyemailbillingccemailaddress%] {0}", emailCc.ToString());
                    }
                    break;
                case SendingMethodType.SendToEconnect:
                    // Names the service on the first line and puts the client's Econnect recipient
                    // id on the second.
                    result = "[%t.sendtoeconnect%]" + Environment.NewLine +
                        "[%t.sendtoeconnectentityid%] " + invoiceOrReminder.Client.EconnectRecipient;
                    break;

                case SendingMethodType.SendToMetrix:
                    result = "[%t.sendtometrix%]";
                    break;
            }
            return result;
        }
    }
}
