/*
 * Tests the mail checks and the reading of saved .msg files. CheckMailSettingsTests writes
 * employees and per-person e-mail settings into the shared database, switches the office to one
 * company per lawyer, reads the report and restores the structure afterwards. The SMTP checks run
 * against local listeners on loopback ports. MessageReaderTests builds .msg files with MsgKit in
 * the temp folder, reads them back and deletes them.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Task = System.Threading.Tasks.Task;
using BusinessLayerTests;
using Ixmemex.GUI;
using MsgKit;
using SolneTec;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.Modules;
using Xunit;

namespace MailTests
{
    /// <summary>
    /// Shares the database fixture collection with the other database tests, so it doesn't run in
    /// parallel with them.
    /// </summary>
    [Collection("Database")]
    public class CheckMailSettingsTests
    {
        public CheckMailSettingsTests(SolneTecDatabase db)
        {
            db.Connect();
        }

        /// <summary>
        /// With a company per lawyer and the e-mail settings per legal entity, each lawyer's own settings are checked.
        /// </summary>
        [Fact]
        public void CheckMailSettings_CompanyPerLawyer_NamesTheLawyerWithoutServerOrSender()
        {
            // The structure is an office setting in the shared database; the finally block sets it
            // back to one company even when an assert fails, so later tests don't inherit it.
            Configuration.Instance.SetOfficeSetting(Configuration.OFFICE_STRUCTURE, ((int)Configuration.CompanyStructure.CompanyPerLawyer).ToString());
            var complete = new Employee { FullName = "Mr. K. Compleet", ShortName = "KC" };
            var noServer = new Employee { FullName = "Mr. S. Zonderserver", ShortName = "SZ" };
            var noSender = new Employee { FullName = "Mr. A. Zonderafzender", ShortName = "AZ" };
            // The employees are saved first so that their ids exist to serve as the legal entity
            // of each mail setting.
            complete.Save();
            noServer.Save();
            noSender.Save();
            // One complete setting, one without an SMTP server and one without a sender, so each
            // problem can be seen under its own name.
            new EmailSettingsLegalEntity { LegalEntityId = complete.Id, EmailFrom = "kc@advocaat.example", SmtpServer = "127.0.0.1", Client = EmailClient.MailKit }.SetEmailSettingsByGuidToConfiguration();
            new EmailSettingsLegalEntity { LegalEntityId = noServer.Id, EmailFrom = "sz@advocaat.example", Client = EmailClient.MicrosoftNet }.SetEmailSettingsByGuidToConfiguration();
            new EmailSettingsLegalEntity { LegalEntityId = noSender.Id, SmtpServer = "127.0.0.1", Client = EmailClient.MailKit }.SetEmailSettingsByGuidToConfiguration();
            try
            {
                string message = Global.CheckMailSettings();

                Assert.Contains("Mr. S. Zonderserver: Geen uitgaande SMTP-server", message);
                Assert.Contains("Mr. A. Zonderafzender: Geen afzender", message);
                Assert.DoesNotContain("Compleet", message);
            }
            finally
            {
                Configuration.Instance.SetOfficeSetting(Configuration.OFFICE_STRUCTURE, ((int)Configuration.CompanyStructure.OneCompany).ToString());
            }
        }

        /// <summary>
        /// SSL chosen for a server that speaks plain SMTP: the handshake fails and the server is not valid.
        /// </summary>
        [Fact]
        public void IsValidSmtpServer_SslHandshakeThatFailsIsNotValid()
        {
            // Disposing the helper server at the end of the using statement frees its port again.
            using (var server = new SmtpServer())
                Assert.False(Tools.IsValidSmtpServer("127.0.0.1", "SSL", server.Port));
        }

        /// <summary>
        /// Another service on the port takes the connection but never greets: without and with SSL the server is not
        /// valid once the time to wait has passed.
        /// </summary>
        [Fact]
        public void IsValidSmtpServer_HostThatNeverGreetsIsNotValid()
        {
            // Port 0 lets the system pick a free port; the listener takes connections but never
            // writes, so no greeting arrives.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                foreach (string encryption in new[] { "Geen", "SSL" })
                {
                    // The check runs on a task and is given 30 seconds, so a hang fails the test
                    // instead of blocking it; the encryption name is the message if it does.
                    var check = Task.Run(() => Tools.IsValidSmtpServer("127.0.0.1", encryption, port, 1));
                    Assert.True(check.Wait(TimeSpan.FromSeconds(30)), encryption);
                    Assert.False(check.Result);
                }
            }
            finally
            {
                // The listener is stopped even when an assert fails, which frees the port.
                listener.Stop();
            }
        }
    }

    public class MessageReaderTests
    {
        [Fact]
        public void MessageReader_ReadsSavedMsg()
        {
            string file = Path.Combine(Path.GetTempPath(), "ixmemex-" + Guid.NewGuid().ToString("N") + ".msg");
            using (var email = new MsgKit.Email(new Sender("jan@kantoor.example", "Jan"), "Dossier 2025-07"))
            {
                email.Recipients.AddTo("klant@example.com");
                email.BodyHtml = "<html><body><p>Geachte klant,</p></body></html>";
                // The file is written before the email is disposed, and it is read only after
                // that.
                email.Save(file);
            }
            try
            {
                MessageReaderInfo info = MessageReader.GetMessageReaderInfo(file);

                // From is compared as the bare address, without the display name.
                Assert.Equal("jan@kantoor.example", info.From);
                Assert.Contains("klant@example.com", info.To);
                Assert.Equal("Dossier 2025-07", info.Subject);
                Assert.Contains("Geachte klant", MessageReader.GetHtmlBody(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void MessageReader_ShowsThePlainTextOfAMsgWithoutHtml()
        {
            string file = Path.Combine(Path.GetTempPath(), "ixmemex-" + Guid.NewGuid().ToString("N") + ".msg");
            using (var email = new MsgKit.Email(new Sender("jan@kantoor.example", "Jan"), "Dossier 2025-08"))
            {
                email.Recipients.AddTo("klant@example.com");
                email.BodyText = "Geachte klant,";
                email.Save(file);
            }
            try
            {
                // A message with only a plain-text body still yields its text through GetHtmlBody.
                Assert.Contains("Geachte klant", MessageReader.GetHtmlBody(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
