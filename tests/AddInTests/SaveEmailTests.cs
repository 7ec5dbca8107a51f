/*
 * Drives the Outlook add-in's save-to-case-folder flow through SaveEmailWindow. Each test builds a
 * mail from an .eml file in a temporary directory, and may link a case to the sender's address. It
 * then hands Ui a list of steps: InWindow steps act on the open window, and Answer steps record
 * each message box's text in the static _messages list and press an answer. ShowAndSave returns
 * that list, and the tests assert on it and on the files written into the case folder's
 * subfolders, whose names are set in the constructor.
 */
using BusinessLayerTests;
using DialogTests;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IxmemexOutlookAddIn;
using IxmemexOutlookAddIn.SaveEmailGui;
using Microsoft.Office.Interop.Outlook;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using Xunit;

namespace AddInTests
{
    /// <summary>
    /// The save job of the add-in's "Opslaan in dossiermap" button, from the point behind its
    /// module check: SaveEmailWindow with SaveEmailPanel, as the ribbon opens it, on MariaDB
    /// (IXMEMEX_TEST_MYSQL), with mails read from .eml files the tests write.
    /// </summary>
    public class SaveEmailTests : IClassFixture<SolneTecDatabase>, IDisposable
    {
        /// <summary>
        /// Static because the Answer lambdas are static; the constructor clears it, so each test
        /// sees only its own messages.
        /// </summary>
        private static readonly List<string> _messages = new List<string>();
        private readonly SolneTecDatabase _db;
        /// <summary>
        /// A fresh directory per test instance: it holds mail.eml and serves as case folder, and
        /// Dispose deletes it with all contents.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "addintest" + Guid.NewGuid().ToString("N").Substring(0, 8));

        public SaveEmailTests(SolneTecDatabase db)
        {
            _db = db;
            db.Connect();
            _messages.Clear();
            Directory.CreateDirectory(_dir);
            // Saved mails go to the E-mail subfolder and attachments to the Bijlagen subfolder of
            // the case folder, and the file-name assertions rely on these names.
            Configuration.Instance.SetOfficeSetting("SubfolderEmailFolder", "E-mail");
            Configuration.Instance.SetOfficeSetting("SubfolderAttachmentsFolder", "Bijlagen");
            // Turned off so no extra dialog follows a save, since the step lists do not answer
            // one.
            Configuration.Instance.SetOfficeSetting("OutlookOpenNewActivityDialogAfterSavingEmail", false);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// A mail from the given sender with two attachments, read as Outlook's item.
        /// </summary>
        private MailItem Mail(string from)
        {
            // Each call overwrites the same file, and the tests compare saved output against it
            // and ignore it when checking for leftovers.
            string path = Path.Combine(_dir, "mail.eml");
            File.WriteAllText(path, string.Join("\r\n",
                "From: Piet <" + from + ">", "To: Advocaat <mr@kantoor.nl>", "Subject: Stukken Bakker",
                "Date: Tue, 5 Mar 2024 14:07:00 +0100", "MIME-Version: 1.0",
                "Content-Type: multipart/mixed; boundary=\"b1\"", "",
                "--b1", "Content-Type: text/plain", "", "Zie bijlagen.",
                "--b1", "Content-Type: text/plain; name=\"notitie.txt\"", "Content-Disposition: attachment; filename=\"notitie.txt\"", "", "Een notitie.",
                "--b1", "Content-Type: text/plain; name=\"concept.txt\"", "Content-Disposition: attachment; filename=\"concept.txt\"", "", "Een concept.",
                "--b1--", ""));
            // The mail holds a plain body part and two text attachments, so the window lists three
            // rows: the mail itself plus two attachments.
            return (MailItem)new Microsoft.Office.Interop.Outlook.Application().Session.OpenSharedItem(path);
        }

        /// <summary>
        /// A case of a client whose e-mail address is the given one, so the window finds it.
        /// </summary>
        private Case CaseOf(string email, string folder)
        {
            var client = new Client { Surname = "Bakker" };
            client.Save();
            var aCase = new Case { Name = "Bakker / Jansen", Number = email, DocumentsFolder = folder };
            aCase.Save();
            // The link between client and case is written straight into CaseForClient, with
            // parameters @p0 to @p2 bound in order by Raw.
            _db.Raw("INSERT INTO " + _db.Name + ".CaseForClient (CaseForClientGUID, CaseForClientClientGUID, CaseForClientCaseGUID) VALUES (@p0, @p1, @p2)",
                    Guid.NewGuid().ToString(), client.Id.ToString(), aCase.Id.ToString());
            // The contact row carries the address on the client, so a mail from that sender leads
            // the window to this case.
            _db.Raw("INSERT INTO " + _db.Name + ".ContactInformation (ContactInformationGUID, ContactInformationClientGUID, ContactInformationType, ContactInformationData) VALUES (@p0, @p1, 3, @p2)",
                    Guid.NewGuid().ToString(), client.Id.ToString(), email);
            return aCase;
        }

        private static IEnumerable<SaveAsControl> Rows(Form window) =>
            AllControls(window).OfType<SaveAsControl>();

        /// <summary>
        /// Walks depth first, yielding each control before its children, so controls nested in
        /// panels are found as well.
        /// </summary>
        private static IEnumerable<Control> AllControls(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));

        /// <summary>
        /// Opens the save window as the ribbon button does behind its checks, runs the steps, and
        /// returns the texts of the message boxes the steps answered.
        /// </summary>
        private static List<string> ShowAndSave(MailItem mail, params Func<bool>[] steps)
        {
            // The window is built and shown inside the using block, so the steps are in place for
            // its whole life.
            using (new Ui(steps))
            {
                new SaveEmailWindow(new List<MailItem> { mail }).ShowAndSave();
            }
            return _messages;
        }

        private static Func<bool> Answer(DialogResult answer) => () =>
        {
            Form box = Ui.OpenMessageBox();
            // Returns false when Ui.OpenMessageBox finds no box; otherwise the text is recorded
            // before the box is answered.
            if (box == null)
                return false;
            _messages.Add(Ui.MessageBoxText(box));
            // Mono's message box names its buttons after the answers, and sets no DialogResult on Yes.
            Button button = Ui.FindButton(box, answer.ToString());
            if (button != null)
                button.PerformClick();
            else
                box.Close();
            return true;
        };

        private static Func<bool> InWindow(Action<SaveEmailWindow> action) => () =>
        {
            action(Ui.Open<SaveEmailWindow>());
            return true;
        };

        /// <summary>
        /// The window's OK button carries the caption Opslaan.
        /// </summary>
        private static void ClickOk(Form window) => Ui.FindButton(window, "Opslaan").PerformClick();

        [Fact]
        public void SaveButton_FollowsTheSelectionAndRefusesWithoutTheDocumentModule()
        {
            string config = Path.Combine(_dir, "config.xml");
            _db.WriteConfigFile(config);
            // Points LocalConfig at a config file for the test database before the add-in starts.
            SolneTec.LocalConfig.Instance.ConfigFile = config;
            Configuration.Instance.SetOfficeSetting("ModuleDocumentManagement", true);
            var outlook = new Microsoft.Office.Interop.Outlook.Application();
            // Of the ribbons the add-in's Start returns, only the explorer ribbon holds the save
            // button.
            var ribbon = (ExplorerRibbon)new ThisAddIn(new Microsoft.Office.Tools.Outlook.Factory(), outlook).Start()
                .Single(r => r.RibbonType == "Microsoft.Outlook.Explorer");
            ribbon.Context = outlook.ActiveExplorer();
            ribbon.PerformLoad();
            var button = ribbon.buttonMainWindowSaveMessageInCaseFolder;
            // The button is disabled while nothing is selected and becomes enabled once a mail is
            // selected.
            Assert.False(button.Enabled);

            outlook.ActiveExplorer().AddToSelection(Mail("piet@bakker.nl"));
            Assert.True(button.Enabled);
            using (new Ui(Answer(DialogResult.OK)))
            {
                button.PerformClick();
            }

            // No licence holds the document-management module, whatever the setting says.
            Assert.Equal("De module Documentenbeheer staat niet aan.", _messages.Single());
        }

        [Fact]
        public void Save_WritesTheMailAndTheTickedAttachmentIntoTheCaseFolder()
        {
            CaseOf("piet@bakker.nl", _dir);
            MailItem mail = Mail("piet@bakker.nl");
            // The file-name prefix is the received time: four-digit year, month, day, then hours,
            // the letter u and minutes, so 14:07 becomes 14u07.
            string stamp = mail.ReceivedTime.ToString("yyyy-MM-dd HH\\umm");

            var messages = ShowAndSave(mail,
                InWindow(window =>
                {
                    // Unticking concept.txt leaves the mail and notitie.txt, so two files are
                    // expected.
                    Rows(window).Single(r => r.CheckBoxTitle == "concept.txt").IsChecked = false;
                    ClickOk(window);
                }),
                Answer(DialogResult.OK));

            // The saved .msg file holds the same bytes as the .eml file the mail was read from.
            Assert.Equal(File.ReadAllBytes(Path.Combine(_dir, "mail.eml")), File.ReadAllBytes(Path.Combine(_dir, "E-mail", stamp + " Stukken Bakker.msg")));
            Assert.Equal("Een notitie.", File.ReadAllText(Path.Combine(_dir, "Bijlagen", stamp + " notitie.txt")));
            Assert.False(File.Exists(Path.Combine(_dir, "Bijlagen", stamp + " concept.txt")));
            Assert.Equal("2 bestanden opgeslagen.", messages.Single());
        }

        [Fact]
        public void Ok_WithoutACase_AsksForOne_AlsoAfterTheBoxWasCleared()
        {
            // A case exists but the sender's address matches no client, so nothing is preselected.
            new Case { Name = "Aardappel", Number = "2024100", DocumentsFolder = _dir }.Save();
            MailItem mail = Mail("onbekend@elders.nl");

            var messages = ShowAndSave(mail,
                InWindow(window =>
                {
                    var box = AllControls(window).OfType<Norlania.GUI.FlatTextBox>().First();
                    // Typing and then clearing the search text must still leave the window without
                    // a selected case when OK is pressed.
                    box.TextBox.Text = "aard";
                    box.TextBox.Text = "";
                    ClickOk(window);
                }),
                Answer(DialogResult.OK),
                InWindow(window => window.Close()));

            Assert.Contains("U heeft nog geen dossier geselecteerd.", messages.Single());
            // Apart from mail.eml, nothing is written into the directory after the refusal.
            Assert.Empty(Directory.GetFileSystemEntries(_dir).Where(p => !p.EndsWith("mail.eml")));
        }

        [Fact]
        public void Ok_WithNoRowTicked_WarnsAndStaysOpen()
        {
            CaseOf("jan@klaassen.nl", _dir);
            MailItem mail = Mail("jan@klaassen.nl");
            bool stillOpen = false;

            var messages = ShowAndSave(mail,
                InWindow(window =>
                {
                    foreach (var row in Rows(window))
                        row.IsChecked = false;
                    ClickOk(window);
                }),
                Answer(DialogResult.No),
                InWindow(window => { stillOpen = window.Visible; window.Close(); }));

            Assert.Contains("U heeft geen e-mail of bijlage aangevinkt om op te slaan.", messages.Single());
            Assert.True(stillOpen);
        }

        [Fact]
        public void Save_IntoACaseWithoutFolder_WarnsAndCountsEachFileAsNotSaved()
        {
            // An empty DocumentsFolder sends the save down the no-folder path.
            CaseOf("els@zonder.nl", "");
            MailItem mail = Mail("els@zonder.nl");

            var messages = ShowAndSave(mail,
                InWindow(ClickOk),
                Answer(DialogResult.Yes),
                Answer(DialogResult.OK));

            Assert.Contains("Er is geen dossiermap ingesteld voor dossier", messages[0]);
            Assert.StartsWith("0 bestanden opgeslagen.", messages[1]);
            // All three rows were ticked by default, so none saved and three failed: the mail and
            // both attachments.
            Assert.Contains("3 bestanden konden niet worden opgeslagen", messages[1]);
        }
    }
}
