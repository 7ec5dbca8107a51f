using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using BusinessLayerTests;
using Microsoft.Win32;
using MimeKit;
using SolneTec;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.Modules;
using Xunit;

namespace MailTests
{
    /// <summary>
    /// Both fixtures are created once and shared by all classes in this collection, which run one
    /// after another.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<SolneTecDatabase>, ICollectionFixture<SmtpServer>
    {
    }

    /// <summary>
    /// Mail sent with the office's e-mail settings (MariaDB, IXMEMEX_TEST_MYSQL) through each mail client:
    /// SMTP to the aiosmtpd server on this machine, Outlook and Thunderbird through their stand-ins.
    /// </summary>
    [Collection("Database")]
    public class SendTests
    {
        /// <summary>
        /// Image data for the data URI in the HTML body, which the MailKit path sends as an inline
        /// part.
        /// </summary>
        private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";
        private readonly SmtpServer _smtp;

        public SendTests(SolneTecDatabase db, SmtpServer smtp)
        {
            db.Connect();
            _smtp = smtp;
        }

        private EmailSettingsLegalEntity OfficeSettings(EmailClient client)
        {
            // Stores the settings through the configuration first; the object built here is not
            // the one returned.
            new EmailSettingsLegalEntity
            {
                EmailFrom = "Kantoor <kantoor@advocaat.example>", EmailCc = "archief@advocaat.example", EmailBcc = "controle@advocaat.example",
                SmtpServer = "127.0.0.1", Port = _smtp.Port, Client = client, OutlookSendEmailDirectly = true
            }.SetEmailSettingsByGuidToConfiguration();

            // Loaded back, so the test sends with whatever the stored settings give.
            var settings = new EmailSettingsLegalEntity();
            settings.LoadEmailSettingsForLegalEntity(Guid.Empty);
            return settings;
        }

        private static string Attachment()
        {
            // A unique folder keeps the file name offerte.pdf, which the tests check on arrival.
            string file = Path.Combine(Path.GetTempPath(), "ixmemex-" + Guid.NewGuid().ToString("N"), "offerte.pdf");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Seven bytes; the tests check that all seven arrive.
            File.WriteAllBytes(file, new byte[] { 0x25, 0x50, 0x44, 0x46, 1, 2, 3 });
            return file;
        }

        /// <summary>
        /// Runs once for each SMTP client, chosen by name through EmailClient.FromName.
        /// </summary>
        [Theory]
        [InlineData("MailKit")]
        [InlineData("Microsoft .Net")]
        public void SendEmail_Smtp_MailArrivesWithAttachmentAndInlineImage(string client)
        {
            // The client's name in the subject lets Received pick only this run's mail from the
            // shared server.
            string subject = "Offerte " + client;
            var (succeeded, error) = MailTools.SendEmail(MailTools.CreateMailAddressCollection("Klant <klant@example.com>"), new MailAddressCollection(), new MailAddressCollection(),
                subject, "<p>Geachte heer,</p><img src=\"data:image/png;base64," + Png + "\">", new List<string> { Attachment() }, OfficeSettings(EmailClient.FromName(client)));

            Assert.True(succeeded, error);
            MimeMessage mail = Assert.Single(_smtp.Received(subject));
            Assert.Equal("kantoor@advocaat.example", mail.From.Mailboxes.Single().Address);
            Assert.Equal(new[] { "klant@example.com" }, mail.To.Mailboxes.Select(m => m.Address));
            Assert.Equal(new[] { "archief@advocaat.example" }, mail.Cc.Mailboxes.Select(m => m.Address));
            // BCC never appears in the message headers; the received message's X-RcptTo header
            // lists the envelope recipients, where the BCC address must be.
            Assert.Contains("controle@advocaat.example", mail.Headers["X-RcptTo"]);
            // Mono's System.Net.Mail (the runtime here) leaves out linked resources and puts the HTML view before
            // the first part boundary when there are attachments; .NET Framework sends both.
            if (client == "MailKit")
            {
                // The data URI was replaced by a reference to a MIME part with Content-ID
                // image001.
                Assert.Contains("cid:image001", mail.HtmlBody);
                var image = mail.BodyParts.OfType<MimePart>().Single(p => p.ContentId == "image001");
                Assert.Equal("image/png", image.ContentType.MimeType);
            }
            var attachment = mail.Attachments.OfType<MimePart>().Single();
            Assert.Equal("offerte.pdf", attachment.FileName);
            using (var content = new MemoryStream())
            {
                // DecodeTo undoes the transfer encoding, so the length is the file's own.
                attachment.Content.DecodeTo(content);
                Assert.Equal(7, content.Length);
            }
        }

        [Fact]
        public void SendEmail_Outlook_SentThroughOutlook()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ixmemex-outlook-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("OUTLOOK_STANDIN_DIR", folder);

            var (succeeded, error) = MailTools.SendEmail(MailTools.CreateMailAddressCollection("klant@example.com"), new MailAddressCollection(), new MailAddressCollection(),
                "Nota 2025-001", "<p>Bijgaand de nota.</p>", new List<string> { Attachment() }, OfficeSettings(EmailClient.MicrosoftOutlook));

            Assert.True(succeeded, error);
            MimeMessage mail = MimeMessage.Load(Assert.Single(Directory.GetFiles(Path.Combine(folder, "Sent Items"))));
            Assert.Equal("Nota 2025-001", mail.Subject);
            Assert.Equal(new[] { "archief@advocaat.example" }, mail.Cc.Mailboxes.Select(m => m.Address));
            Assert.Equal("offerte.pdf", mail.Attachments.OfType<MimePart>().Single().FileName);
        }

        /// <summary>
        /// Thunderbird is found through its App Paths registry key (Mono's registry here). The settings' CC and
        /// BCC go on each mail once: they used to be added to the caller's own lists, so a second mail had them twice.
        /// </summary>
        [Fact]
        public void SendEmail_Thunderbird_ComposesEachMailWithTheSettingsCcOnce()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ixmemex-thunderbird-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("THUNDERBIRD_STANDIN_DIR", folder);
            const string appPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\thunderbird.exe";
            using (var key = Registry.LocalMachine.CreateSubKey(appPath))
                key.SetValue("", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "thunderbird.exe"));
            try
            {
                var settings = OfficeSettings(EmailClient.Thunderbird);
                // The same three lists go to both sends, so anything SendEmail added to them would
                // show up again on the second mail.
                var to = MailTools.CreateMailAddressCollection("klant@example.com");
                var cc = MailTools.CreateMailAddressCollection("collega@example.com");
                var bcc = new MailAddressCollection();

                Assert.True(MailTools.SendEmail(to, cc, bcc, "Brief 1", "<p>Een</p>", new List<string>(), settings).Succeeded);
                Assert.True(MailTools.SendEmail(to, cc, bcc, "Brief 2", "<p>Twee</p>", new List<string>(), settings).Succeeded);

                string drafts = Path.Combine(folder, "Drafts");
                // Polls up to 300 times at 100 ms, 30 seconds in all, until both drafts exist, as
                // they may appear only after SendEmail returns.
                for (int i = 0; i < 300 && (!Directory.Exists(drafts) || Directory.GetFiles(drafts).Length < 2); i++)
                    Thread.Sleep(100);
                var second = Directory.GetFiles(drafts).Select(f => MimeMessage.Load(f)).Single(m => m.Subject == "Brief 2");
                // The caller's CC comes first, then the settings' CC, each once.
                Assert.Equal(new[] { "collega@example.com", "archief@advocaat.example" }, second.Cc.Mailboxes.Select(m => m.Address));
                Assert.Equal(new[] { "controle@advocaat.example" }, second.Bcc.Mailboxes.Select(m => m.Address));
                Assert.Contains("Twee", second.HtmlBody);
            }
            finally
            {
                // Runs even when an assertion fails, so the registry key does not outlive the
                // test.
                Registry.LocalMachine.DeleteSubKeyTree(appPath);
            }
        }
    }
}
