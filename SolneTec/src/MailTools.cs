/*
 * Sends mail through the back end chosen by the settings' EmailClient, and adds helpers for
 * address checks, HTML bodies and recipient collections. SendEmail dispatches the call: the
 * MailKit and System.Net branches build one System.Net.Mail message, whose HTML SetMailBody turns
 * into an alternate view with embedded images, and send it over SMTP through SendWithRetry. The
 * Outlook branch builds an Interop MailItem and either sends it or opens it. The Thunderbird
 * branch hands the fields to ThunderbirdApp. In each sending branch the settings' own CC and BCC
 * strings are added to the caller's recipients, and SendEmail reports failures as a (false,
 * message) tuple instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;
using Norlania.Library.DataTypes;
using HtmlAgilityPack;
using Internationalization;
using Microsoft.Office.Interop.Outlook;
using MimeKit;
using SolneTec.Modules;
using Action = System.Action;
using Attachment = System.Net.Mail.Attachment;
using ContentType = System.Net.Mime.ContentType;
using Exception = System.Exception;

namespace SolneTec
{
    public static class MailTools
    {
        public static bool IsValidEmailAddress(string emailAddress)
        {
            if (string.IsNullOrWhiteSpace(emailAddress))
                return false;
            if (!emailAddress.Contains('@'))
                return false;
            try
            {
                // ReSharper disable once ObjectCreationAsStatement
                new MailAddressCollection().Add(emailAddress);
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
            return true;
        }

        public static string CleanEmailAddress(string emailAddress)
        {
            if (!IsValidEmailAddress(emailAddress))
                return null;
            var mailAddress = new MailAddress(emailAddress);
            return mailAddress.Address;
        }

        /// <summary>
        /// timeoutSec only reaches the two SMTP branches; Outlook and Thunderbird don't use it. Any
        /// exception while building or dispatching, for example an EmailFrom that doesn't parse,
        /// becomes (false, text) using AllMessages.
        /// </summary>
        public static (bool Succeeded, string ErrorMessage) SendEmail(MailAddressCollection to, MailAddressCollection cc, MailAddressCollection bcc, string strSubject, string htmlBody, List<string> pathToAttachment, EmailSettingsLegalEntity emailSettings, int timeoutSec = 180)
        {
            try
            {
                // Reference comparison: emailSettings.Client must be one of EmailClient's static
                // instances, not a new object with the same name.
                if (emailSettings.Client == EmailClient.MailKit)
                {
                    // Disposing the message after sending also releases the attachment file
                    // handles and linked-resource streams it holds.
                    using var mail = CreateMailMessage(to, cc, bcc, strSubject, htmlBody, pathToAttachment, emailSettings);
                    return SendWithMailKitSmtpClient(mail, emailSettings, timeoutSec);
                }
                else if (emailSettings.Client == EmailClient.MicrosoftNet)
                {
                    using var mail = CreateMailMessage(to, cc, bcc, strSubject, htmlBody, pathToAttachment, emailSettings);
                    return SendWithSystemNetSmtpClient(mail, emailSettings, timeoutSec);
                }
                else if (emailSettings.Client == EmailClient.MicrosoftOutlook)
                {
                    // The Outlook item isn't disposed here, because when OutlookSendEmailDirectly
                    // is off it stays open on screen for the user.
                    var mail = CreateOutlookMailItem(to, cc, bcc, strSubject, htmlBody, pathToAttachment, emailSettings);
                    return SendWithMicrosoftOutlook(mail, emailSettings);
                }
                else if (emailSettings.Client == EmailClient.Thunderbird)
                {
                    return SendWithThunderbird(to, cc, bcc, strSubject, htmlBody, pathToAttachment, emailSettings);
                }
                else
                {
                    return (false, $"Unknown / unsupported EmailClient '{emailSettings.Client?.Name}'. Expected: '{EmailClient.MailKit.Name}', '{EmailClient.MicrosoftNet.Name}', '{EmailClient.MicrosoftOutlook.Name}' or '{EmailClient.Thunderbird.Name}'.");
                }
            }
            catch (Exception ex)
            {
                return (false, $"Het verzenden van de e-mail is niet gelukt. {ex.AllMessages(" ")}");
            }
        }

        /// <summary>
        /// Builds the message for both SMTP branches. The caller's recipients come first, then the
        /// single CC and BCC strings from the settings; null collections are skipped by
        /// AddCollection. EmailFrom must parse as an address, or the MailAddress constructor
        /// throws.
        /// </summary>
        private static MailMessage CreateMailMessage(MailAddressCollection to, MailAddressCollection cc, MailAddressCollection bcc, string strSubject, string htmlBody, List<string> pathToAttachment, EmailSettingsLegalEntity emailSettings)
        {
            var mail = new MailMessage();

            var frm = new MailAddress(emailSettings.EmailFrom);
            mail.From = frm;

            mail.To.AddCollection(to);
            mail.CC.AddCollection(cc);
            mail.CC.AddIfNotEmpty(emailSettings.EmailCc);
            mail.Bcc.AddCollection(bcc);
            mail.Bcc.AddIfNotEmpty(emailSettings.EmailBcc);

            // Body stays plain and empty; the HTML is carried only by the alternate view that
            // SetMailBody adds.
            mail.IsBodyHtml = false;
            mail.BodyEncoding = Encoding.UTF8;
            mail.SubjectEncoding = Encoding.UTF8;
            mail.Subject = strSubject.ReplaceNewLines(" ").Trim();

            SetMailBody(mail, htmlBody);

            // Aang email met een ontvangstbevestiging
            if (emailSettings.AskReadConfirmation)
                mail.Headers.Add("Disposition-Notification-To", frm.Address);

            // pathToAttachment itself must not be null. Empty paths and missing files are skipped,
            // so the mail still goes out without them. Each file is attached as
            // application/octet-stream whatever its real type.
            foreach (var path in pathToAttachment)
            {
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    var att = new Attachment(path, MediaTypeNames.Application.Octet);
                    mail.Attachments.Add(att);
                }
            }

            return mail;
        }

        private static MailItem CreateOutlookMailItem(MailAddressCollection? to, MailAddressCollection? cc, MailAddressCollection? bcc, string strSubject, string htmlBody, List<string> pathToAttachment, EmailSettingsLegalEntity emailSettings)
        {
            // Uses the Outlook application instance kept in GlobalVariables; every mail item is
            // created in that running session.
            var outlookApplication = GlobalVariables.Instance.OutlookApplication;

            var mail = (MailItem)outlookApplication.CreateItem(OlItemType.olMailItem);

            var frm = new MailAddress(emailSettings.EmailFrom);
            // Picks the first session account whose DisplayName equals the bare From address. If
            // none matches, SendUsingAccount is left unset and Outlook's default account sends.
            foreach (Account account in outlookApplication.Session.Accounts)
            {
                if (account.DisplayName == frm.Address)
                {
                    mail.SendUsingAccount = account;
                    break;
                }
            }
            AddRecipientsToMailItem(mail, to, OlMailRecipientType.olTo);
            AddRecipientsToMailItem(mail, cc, OlMailRecipientType.olCC);
            // The settings' CC and BCC strings go through StringToMailAddressCollection, so a
            // comma-separated list there yields one recipient per address.
            AddRecipientsToMailItem(mail, emailSettings.EmailCc, OlMailRecipientType.olCC);
            AddRecipientsToMailItem(mail, bcc, OlMailRecipientType.olBCC);
            AddRecipientsToMailItem(mail, emailSettings.EmailBcc, OlMailRecipientType.olBCC);


            // Outlook neemt wel alleen plaintext of HTML, MHTML maar geen HTML code uit een E-mailbericht, plaatjes in mail dus niet
            mail.HTMLBody = htmlBody;
            // The subject is flattened as in CreateMailMessage. The HTML set just above goes in
            // unchanged: no wrapper document and no cid rewriting of images, unlike SetMailBody.
            mail.Subject = strSubject.ReplaceNewLines(" ").Trim();

            // aang email met ee leesbeveigidng
            if (emailSettings.AskReadConfirmation)
                mail.OriginatorDeliveryReportRequested = true;

            //attachments toevoegen
            foreach (var path in pathToAttachment)
            {
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    // Type.Missing leaves Outlook's optional Type, Position and DisplayName
                    // arguments at their defaults.
                    mail.Attachments.Add(path, Type.Missing, Type.Missing, Type.Missing);
                }
            }

            return mail;
        }

        /// <summary>
        /// A null collection adds nothing; each address is passed on as its bare Address, so
        /// display names are dropped.
        /// </summary>
        private static void AddRecipientsToMailItem(MailItem mail, MailAddressCollection? emailAddresses, OlMailRecipientType type = OlMailRecipientType.olTo)
        {
            if (emailAddresses is null) return;
            foreach (var address in emailAddresses)
            {
                AddRecipientToMailItem(mail, address, type);
            }
        }

        /// <summary>
        /// A malformed settings string makes MailAddressCollection.Add throw FormatException, which
        /// reaches SendEmail's catch.
        /// </summary>
        private static void AddRecipientsToMailItem(MailItem mail, string? emailAddresses, OlMailRecipientType type = OlMailRecipientType.olTo)
        {
            if (string.IsNullOrWhiteSpace(emailAddresses)) return;
            var dest = new MailAddressCollection();
            dest.Add(emailAddresses);
            AddRecipientsToMailItem(mail, StringToMailAddressCollection(emailAddresses), type);
        }

        private static void AddRecipientToMailItem(MailItem mail, MailAddress? emailAddress, OlMailRecipientType type = OlMailRecipientType.olTo)
        {
            if (emailAddress is null) return;
            AddRecipientToMailItem(mail, emailAddress.Address, type);
        }

        private static void AddRecipientToMailItem(MailItem mail, string? emailAddress, OlMailRecipientType type = OlMailRecipientType.olTo)
        {
            if (string.IsNullOrWhiteSpace(emailAddress)) return;
            // Recipients.Add returns the new Recipient, whose Type takes the enum value as an int.
            mail.Recipients.Add(emailAddress).Type = (int)type;
        }

        /// <summary>
        /// Checks through Tools.IsValidSmtpServer that the server is reachable before any
        /// connection is made. It then connects with the settings' SslOption and authenticates only
        /// when credentials are set.
        /// </summary>
        private static (bool Succeeded, string ErrorMessage) SendWithMailKitSmtpClient(MailMessage mail, EmailSettingsLegalEntity emailSettings, int timeoutSec)
        {
            if (!Tools.IsValidSmtpServer(emailSettings.SmtpServer, emailSettings.Encryption, emailSettings.Port))
                return (false, I.T("Uitgaande mailserver '{0}' bestaat niet of heeft poort {1} niet open staan.", emailSettings.SmtpServer, emailSettings.Port));

            var mailClientKit = new MailKit.Net.Smtp.SmtpClient();
            // MailKit's Timeout is in milliseconds: the default 180 seconds becomes 180000.
            mailClientKit.Timeout = timeoutSec * 1000;
            // Connect and Authenticate run outside SendWithRetry, so their exceptions never reach
            // the retry dialog and go straight to SendEmail's catch.
            mailClientKit.Connect(emailSettings.SmtpServer, emailSettings.Port, emailSettings.OptionSslTls.MailKitSslOption);
            if (emailSettings.HasUserNameAndPassword)
            {
                mailClientKit.Authenticate(emailSettings.SmtpUser, emailSettings.SmtpPassword);
            }

            // MimeKit's explicit conversion turns the MailMessage into a MimeMessage at each
            // attempt. The lambda captures the client, so retries reuse the same connected and
            // authenticated connection.
            return SendWithRetry(() => mailClientKit.Send((MimeMessage)mail));
        }

        /// <summary>
        /// SSL here comes from the string field Encryption, not from OptionSslTls: any value other
        /// than "Geen" sets EnableSsl, which SmtpClient applies as STARTTLS.
        /// </summary>
        private static (bool Succeeded, string ErrorMessage) SendWithSystemNetSmtpClient(MailMessage mail, EmailSettingsLegalEntity emailSettings, int timeoutSec)
        {
            if (!Tools.IsValidSmtpServer(emailSettings.SmtpServer, emailSettings.Encryption, emailSettings.Port))
                return (false, I.T("Uitgaande mailserver '{0}' bestaat niet of heeft poort {1} niet open staan.", emailSettings.SmtpServer, emailSettings.Port));

            var mailClient = new SmtpClient(emailSettings.SmtpServer);

            mailClient.Port = emailSettings.Port;
            // SmtpClient.Timeout is also in milliseconds, so 180 becomes 180000.
            mailClient.Timeout = timeoutSec * 1000;

            if (emailSettings.HasUserNameAndPassword)
            {
                NetworkCredential SMTPUserInfo = new NetworkCredential
                {
                    UserName = emailSettings.SmtpUser,
                    Password = emailSettings.SmtpPassword
                };

                mailClient.Credentials = SMTPUserInfo;
            }

            mailClient.EnableSsl = emailSettings.Encryption != "Geen";
            // Only true when SSL is on and HasUserNameAndPassword was false, since otherwise
            // Credentials was set above. Without SSL and without a username, no credentials are
            // sent at all.
            if (mailClient.EnableSsl && mailClient.Credentials == null)
            {
                mailClient.UseDefaultCredentials = true; // using Windows integrated authentication
            }

            // Each retry sends the same MailMessage through the same SmtpClient instance.
            return SendWithRetry(() => mailClient.Send(mail));
        }

        /// <summary>
        /// Runs the send action until it succeeds or the user chooses not to retry. Only
        /// SmtpFailedRecipientException with MailboxBusy or MailboxUnavailable can loop, and only
        /// when the dialog is answered with Retry. System.Net's SmtpClient throws that exception
        /// type; MailKit errors land in the general catch.
        /// </summary>
        private static (bool Succeeded, string ErrorMessage) SendWithRetry(Action action)
        {
            bool tryAgain = true;
            while (tryAgain)
            {
                try
                {
                    action();
                    tryAgain = false;
                }
                catch (SmtpFailedRecipientException ex)
                {
                    if (ex.StatusCode == SmtpStatusCode.MailboxBusy || ex.StatusCode == SmtpStatusCode.MailboxUnavailable)
                    {
                        var strMessage = "Ixmemex kan de e-mail niet afleveren bij de mailserver.".T() + Environment.NewLine;
                        strMessage += I.T("Foutmelding: {0}", ex.Message) + Environment.NewLine;
                        strMessage += I.T("Statuscode: {0}", ex.StatusCode.ToString()) + Environment.NewLine;
                        if (ex.InnerException != null)
                            strMessage += I.T("Onderliggende foutmelding: {0}", ex.InnerException.Message) + Environment.NewLine;

                        // Shows a modal WinForms MessageBox on the calling thread and blocks until
                        // the user answers. Cancel clears tryAgain and ends the loop.
                        tryAgain = (System.Windows.Forms.DialogResult.Retry == System.Windows.Forms.MessageBox.Show(strMessage, "Verzenden van e-mail is mislukt".T(), System.Windows.Forms.MessageBoxButtons.RetryCancel,
                                                                          System.Windows.Forms.MessageBoxIcon.Exclamation));
                    }
                    else
                    {
                        // Any other recipient status code ends at once with a message that
                        // includes the code; no retry is offered.
                        return (false, "Het verzenden van de e-mail is niet gelukt.".T() + Environment.NewLine
                                                                                         + I.T("Foutmelding: {0}", ex.Message) + Environment.NewLine
                                                                                         + I.T("Statuscode: {0}", ex.StatusCode.ToString()));
                    }
                }
                catch (Exception ex)
                {
                    var errorMessage = "Het verzenden van de e-mail is niet gelukt.".T() + Environment.NewLine;
                    // Both substrings must appear for the password hint to be added; the full
                    // exception chain is appended either way.
                    if (ex.Message.Contains("5.7.57") && ex.Message.Contains("Client was not authenticated"))
                    {
                        errorMessage += "Weet u heel zeker dat u het juiste wachtwoord heeft ingevoerd?".T() + Environment.NewLine + Environment.NewLine;
                    }
                    errorMessage += I.T("Foutmelding: {0}", ex.AllMessages(" "));
                    return (false, errorMessage);
                }
            }

            return (true, string.Empty);
        }

        private static (bool Succeeded, string ErrorMessage) SendWithMicrosoftOutlook(MailItem mail, EmailSettingsLegalEntity emailSettings)
        {
            try
            {
                // When sending directly, success means Send returned. Otherwise it only means the
                // item was shown for the user to finish and send by hand.
                if (emailSettings.OutlookSendEmailDirectly)
                {
                    mail.Send();
                }
                else
                {
                    mail.Display();
                }
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, ex.AllMessages(" "));
            }
        }

        /// <summary>
        /// Shallow copy: a new collection holding the same MailAddress objects. A null input gives
        /// an empty collection, because AddCollection ignores null.
        /// </summary>
        private static MailAddressCollection CopyOf(MailAddressCollection addresses)
        {
            var copy = new MailAddressCollection();
            copy.AddCollection(addresses);
            return copy;
        }

        /// <summary>
        /// Fills a ThunderbirdApp with the message fields, adds the settings' CC and BCC, and calls
        /// Start. Success means Start returned without throwing.
        /// </summary>
        private static (bool Succeeded, string ErrorMessage) SendWithThunderbird(MailAddressCollection to, MailAddressCollection cc, MailAddressCollection bcc, string strSubject, string htmlBody, List<string> pathToAttachment, EmailSettingsLegalEntity emailSettings)
        {
            try
            {
                var thunderbirdApp = new ThunderbirdApp
                {
                    From = emailSettings.EmailFrom,
                    To = to,
                    // Copies, so that the settings' CC and BCC added below don't end up in the caller's collections.
                    Cc = CopyOf(cc),
                    Bcc = CopyOf(bcc),
                    Subject = strSubject,
                    HtmlBody = htmlBody,
                    AttachmentPaths = pathToAttachment
                };

                // Add the values from emailSettings.EmailCc / EmailBcc too
                thunderbirdApp.AddCc(emailSettings.EmailCc);
                thunderbirdApp.AddBcc(emailSettings.EmailBcc);

                thunderbirdApp.Start();

                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, ex.AllMessages(" "));
            }
        }

        /// <summary>
        /// Wraps non-empty HTML in a minimal UTF-8 document and attaches it as a text/html
        /// AlternateView; null or empty HTML adds no view. Images it can resolve are embedded as
        /// linked resources, so they travel inside the message. It returns the same message
        /// instance it was given.
        /// </summary>
        public static MailMessage SetMailBody(MailMessage mailMessage, string htmlBody)
        {
            var bodyText = String.Empty;
            var resourcesAll = new List<LinkedResource>();

            if (!String.IsNullOrEmpty(htmlBody))
            {
                // Bit hacky, but having alternativeViewHtml doesn't support simple </html></body> tags...
                bodyText = String.Format("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"></head><body>{0}</body></html>",
                                         htmlBody);

                // A plain substring test, so the HTML is parsed only when an img tag may be
                // present.
                if (bodyText.Contains("<img"))
                {
                    var mailDocument = new HtmlDocument { OptionEmptyCollection = true };
                    mailDocument.LoadHtml(bodyText);

                    // OptionEmptyCollection makes SelectNodes return an empty collection instead
                    // of null when nothing matches, so ToList always has a list to build.
                    var images = mailDocument.DocumentNode.SelectNodes("//img[@src]").ToList();

                    int counterId = 0;
                    var counterName = "image";

                    foreach (var image in images)
                    {
                        LinkedResource linkedResource = null;

                        var attribute = image.Attributes["src"];
                        // Only two src kinds are embedded: base64 data URIs and rooted paths to
                        // existing files. Web URLs, relative paths and missing files leave
                        // linkedResource null and the img unchanged.
                        if (attribute.Value.StartsWith("data:"))
                        {
                            // The media type is the text between "data:" and ";base64,". For
                            // "data:image/png;base64,AAAA" that is "image/png", and "AAAA" is
                            // decoded to bytes. A data URI without ";base64," makes IndexOf return
                            // -1, and Substring throws.
                            var mediaType = attribute.Value.Substring("data:".Length, attribute.Value.IndexOf(";base64,") - "data:".Length);
                            linkedResource = new LinkedResource(new MemoryStream(Convert.FromBase64String(attribute.Value.Substring(attribute.Value.IndexOf(";base64,") + ";base64,".Length))), mediaType);
                        }
                        else if (Path.IsPathRooted(attribute.Value) && File.Exists(attribute.Value))
                        {
                            linkedResource = new LinkedResource(attribute.Value);
                        }

                        if (linkedResource != null)
                        {
                            // The counter is pre-incremented and zero-padded: the first image gets
                            // "image001", the twelfth "image012", and the thousandth simply
                            // "image1000".
                            linkedResource.ContentId = string.Format("{0}{1:000}", counterName, ++counterId);
                            linkedResource.TransferEncoding = TransferEncoding.Base64;

                            resourcesAll.Add(linkedResource);

                            // The src now names the Content-ID, so mail clients show the linked
                            // resource inline instead of fetching it.
                            attribute.Value = "cid:" + linkedResource.ContentId;
                        }
                    }

                    // Re-serialising the edited tree replaces the wrapped string built above,
                    // carrying the cid rewrites.
                    bodyText = mailDocument.DocumentNode.OuterHtml;
                }

                var contentType = new ContentType(MediaTypeNames.Text.Html);
                // The linked resources must hang on this view, not on the message, for the cid:
                // references in its HTML to resolve.
                AlternateView? alternativeViewHtml = AlternateView.CreateAlternateViewFromString(bodyText, Encoding.UTF8, contentType.MediaType);

                foreach (var resource in resourcesAll)
                    alternativeViewHtml.LinkedResources.Add(resource);

                mailMessage.AlternateViews.Add(alternativeViewHtml);
            }
            mailMessage.IsBodyHtml = false;

            return mailMessage;
        }

        /// <summary>
        /// The substring test skips parsing when the id text appears nowhere. A hit elsewhere, such
        /// as in ordinary text, still parses the document and finds nothing to remove. Each element
        /// whose id equals id exactly is removed with its children.
        /// </summary>
        public static string RemoveIdentifiedTag(string html, string id)
        {
            if (!html.Contains(id))
                return html;

            var mailDocument = new HtmlDocument { OptionEmptyCollection = true };
            mailDocument.LoadHtml(html);

            // ToArray takes a snapshot first, so removing nodes inside the loop doesn't disturb
            // the enumeration.
            var buttonNodes = mailDocument.DocumentNode.SelectNodes($"//*[@id='{id}']").ToArray();
            foreach (var button in buttonNodes)
                button.Remove();

            return mailDocument.DocumentNode.OuterHtml;
        }

        /// <summary>
        /// Handles two shapes of the element with id payment-button: a table, or a p whose direct
        /// child is a table. Other tags with that id, and a table nested deeper inside the p, are
        /// left in place.
        /// </summary>
        public static string RemovePayOnlineButton(string htmlBody)
        {
            var mailDocument = new HtmlDocument { OptionEmptyCollection = true };
            mailDocument.LoadHtml(htmlBody);

            foreach (var htmlElement in mailDocument.DocumentNode.SelectNodes("//*[@id='payment-button']").ToArray())
            {
                if (htmlElement.Name == "table")
                {
                    var parentNode = htmlElement.ParentNode;
                    htmlElement.Remove();
                    
                    // The inner HTML must be exactly empty: whitespace or &nbsp; left beside the
                    // removed table keeps the paragraph.
                    if (parentNode.Name == "p" && parentNode.InnerHtml == string.Empty)
                        parentNode.Remove();
                }
                else if (htmlElement.Name == "p" && htmlElement.HasChildNodes)
                {
                    // The relative XPath "table" matches only a direct child table of the
                    // paragraph.
                    var table = htmlElement.SelectSingleNode("table");
                    if (table is not null)
                    {
                        table.Remove();
                        
                        if (htmlElement.InnerHtml == string.Empty)
                            htmlElement.Remove();
                    }
                }
            }
            
            return mailDocument.DocumentNode.OuterHtml;
        }

        /// <summary>
        /// Converts HTML to plain text by walking the parsed tree depth first. Text nodes are
        /// de-entitised and written, comments and script or style text are skipped, and only p adds
        /// a line break. Other elements add no spacing, so
        /// "&lt;div&gt;a&lt;/div&gt;&lt;div&gt;b&lt;/div&gt;" gives "ab".
        /// </summary>
        public static class HtmlToText
        {
            public static string ConvertHtmlToText(string html)
            {
                var doc = new HtmlDocument();
                doc.LoadHtml(html);

                var sw = new StringWriter();
                ConvertTo(doc.DocumentNode, sw);
                sw.Flush();
                return sw.ToString();
            }

            /// <summary>
            /// ConvertTo and ConvertContentTo recurse into each other, one level of nesting per
            /// call pair.
            /// </summary>
            private static void ConvertContentTo(HtmlNode node, TextWriter outText)
            {
                foreach (var subnode in node.ChildNodes)
                {
                    ConvertTo(subnode, outText);
                }
            }

            private static void ConvertTo(HtmlNode node, TextWriter outText)
            {
                switch (node.NodeType)
                {
                    case HtmlNodeType.Comment:
                        // don't output comments
                        break;

                    case HtmlNodeType.Document:
                        ConvertContentTo(node, outText);
                        break;

                    case HtmlNodeType.Text:
                        // script and style must not be output
                        var parentName = node.ParentNode.Name;
                        // Only the direct parent is checked, which is enough because script and
                        // style hold raw text nodes.
                        if ((parentName == "script") || (parentName == "style"))
                            break;

                        // get text
                        var html = ((HtmlTextNode)node).Text;

                        // is it in fact a special closing node output as text?
                        if (HtmlNode.IsOverlappedClosingElement(html))
                            break;

                        // check the text is meaningful and not a bunch of whitespaces
                        if (html.Trim().Length > 0)
                        {
                            // Text is written untrimmed, so "&amp; more " becomes "& more ".
                            // Whitespace-only nodes produce nothing, so "<b>a</b> <i>b</i>" gives
                            // "ab".
                            outText.Write(HtmlEntity.DeEntitize(html));
                        }

                        break;

                    case HtmlNodeType.Element:
                        switch (node.Name)
                        {
                            case "p":
                                // The break is written before the paragraph's content, so
                                // "<p>x</p>" yields "\r\nx".
                                outText.Write("\r\n");
                                break;
                        }

                        if (node.HasChildNodes)
                        {
                            ConvertContentTo(node, outText);
                        }

                        break;
                }
            }
        }

        #region Extensions
        /// <summary>
        /// A null source is a no-op; the same MailAddress objects are added to dest.
        /// </summary>
        public static void AddCollection(this MailAddressCollection dest, MailAddressCollection? source)
        {
            if (source == null) return;
            foreach (var address in source)
            {
                dest.Add(address);
            }
        }

        /// <summary>
        /// Blank strings are skipped. Anything else goes to MailAddressCollection.Add, which splits
        /// on commas and throws FormatException on malformed text.
        /// </summary>
        public static void AddIfNotEmpty(this MailAddressCollection dest, string? emailAddress)
        {
            if (string.IsNullOrWhiteSpace(emailAddress)) return;
            dest.Add(emailAddress);
        }

        /// <summary>
        /// Entries are not filtered, so a null or empty entry reaches Add, and Add throws for it.
        /// </summary>
        public static MailAddressCollection CreateMailAddressCollection(params string?[] emailAddresses)
        {
            var dest = new MailAddressCollection();
            foreach (var address in emailAddresses)
            {
                dest.Add(address);
            }

            return dest;
        }

        /// <summary>
        /// Blank input gives an empty collection rather than null, so callers can enumerate the
        /// result directly.
        /// </summary>
        public static MailAddressCollection StringToMailAddressCollection(string? str)
        {
            var mailAddressCollection = new MailAddressCollection();
            if (string.IsNullOrWhiteSpace(str)) return mailAddressCollection;
            mailAddressCollection.Add(str);
            return mailAddressCollection;
        }

        /// <summary>
        /// A null list and blank entries are skipped; each remaining string may hold several
        /// comma-separated addresses.
        /// </summary>
        public static MailAddressCollection StringListToMailAddressCollection(IEnumerable<string?>? strings)
        {
            var mailAddressCollection = new MailAddressCollection();
            if (strings is null) return mailAddressCollection;
            foreach( var str in strings.Where(str => !string.IsNullOrWhiteSpace(str)))
            {
                mailAddressCollection.Add(str);
            }
            return mailAddressCollection;
        }

        public static string GetDomainNameFromMailAddress(string mailAddress)
        {
            return GetDomainNameFromMailAddress(new MailAddress(mailAddress));
        }
        public static string GetDomainNameFromMailAddress(MailAddress mailAddress)
        {
            return mailAddress.Host;
        }
        #endregion
    }
}
