using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using SolneTec;
using SolneTec.Modules;
using Xunit;

namespace MailTests
{
    public class RulesTests
    {
        /// <summary>
        /// A letter's address lists come with nulls and blanks (ILetterObjectLogic) and fields that hold several addresses.
        /// </summary>
        [Fact]
        public void StringListToMailAddressCollection_SkipsBlanksAndSplitsLists()
        {
            var addresses = MailTools.StringListToMailAddressCollection(new[] { "klant@example.com", null, " ", "Jan <jan@example.com>, piet@example.com" });

            Assert.Equal(new[] { "klant@example.com", "jan@example.com", "piet@example.com" }, addresses.Select(a => a.Address));
        }

        /// <summary>
        /// Data and file images become inline resources with content ids in document order; an image tag without a
        /// source used to make the whole mail fail (no nodes matched: null).
        /// </summary>
        [Fact]
        public void SetMailBody_InlinesImagesAsContentIds()
        {
            string logo = Path.GetTempFileName();
            File.WriteAllBytes(logo, new byte[] { 1, 2, 3 });
            var mail = new MailMessage();

            MailTools.SetMailBody(mail, "<img alt=\"leeg\"><img src=\"" + logo + "\"><img src=\"https://example.com/x.png\"><img src=\"data:image/png;base64,AAAA\">");

            var view = mail.AlternateViews.Single();
            string html = new StreamReader(view.ContentStream).ReadToEnd();
            Assert.Contains("<img src=\"cid:image001\"><img src=\"https://example.com/x.png\"><img src=\"cid:image002\">", html);
            Assert.Equal(new[] { "image001", "image002" }, view.LinkedResources.Select(r => r.ContentId));
            Assert.Equal("image/png", view.LinkedResources[1].ContentType.MediaType);
            File.Delete(logo);
        }

        /// <summary>
        /// The payment button goes; a mail without one stays as it is, as does one that names an id no element has (both used to throw).
        /// </summary>
        [Fact]
        public void RemovePayOnlineButton_RemovesTheButtonTableOnly()
        {
            Assert.Equal("<p>Te betalen: € 121,00</p><p>Groet</p>",
                MailTools.RemovePayOnlineButton("<p>Te betalen: € 121,00</p><table id=\"payment-button\"><tr><td><a href=\"https://example.com/pay\">Betaal</a></td></tr></table><p>Groet</p>"));
            Assert.Equal("<p>Al betaald</p>", MailTools.RemovePayOnlineButton("<p>Al betaald</p>"));
            Assert.Equal("<p>Zie de handtekening</p>", MailTools.RemoveIdentifiedTag("<p>Zie de handtekening</p>", "handtekening"));
        }

        /// <summary>
        /// A stored client name that no longer exists is reported with the clients there are (it threw, and Thunderbird was left out).
        /// </summary>
        [Fact]
        public void SendEmail_UnknownClient_NamesTheClientsThereAre()
        {
            var (succeeded, error) = MailTools.SendEmail(new MailAddressCollection(), null, null, "Brief", "", new List<string>(),
                new EmailSettingsLegalEntity { Client = EmailClient.FromName("Lotus Notes") });

            Assert.False(succeeded);
            Assert.EndsWith("'MailKit', 'Microsoft .Net', 'Microsoft Outlook' or 'Thunderbird'.", error);
        }

        [Fact]
        public void HtmlToText_KeepsVisibleTextWithParagraphBreaks()
        {
            Assert.Equal("\r\nEen & twee\r\nDrie", MailTools.HtmlToText.ConvertHtmlToText("<style>p { color: red }</style><p>Een &amp; twee</p><!-- x --><p>Drie</p>"));
        }
    }
}
