/*
 * Runs the client's Main end to end against a test database and drives its windows with Ui timer
 * steps, then checks the rows that Main left behind. The constructor writes the config file that
 * each Main call gets through "/config". NewCaseWithDefaultEmployee seeds a case and the default
 * employee, and ActivityOf reads back what Main saved for that case. Steps in a Ui block run one
 * per timer tick while Main's modal loop is open, so they must follow the order in which the
 * windows appear.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Xml;
using BusinessLayerTests;
using DialogTests;
using Ixmemex.GUI.Forms;
using Norlania.GUI;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using Xunit;

namespace ClientTests
{
    /// <summary>
    /// IxmemexClient's Main with a config file (LocalConfig's format) that points at a test
    /// database on IXMEMEX_TEST_MYSQL.
    /// </summary>
    public class ClientTests : IClassFixture<SolneTecDatabase>
    {
        private readonly SolneTecDatabase _db;
        private readonly string _config;

        /// <summary>
        /// xUnit makes a new instance for every test while the fixture database is shared, so each
        /// test reconnects and rewrites the same config file in the temp folder.
        /// </summary>
        public ClientTests(SolneTecDatabase db)
        {
            _db = db;
            db.Connect();
            _config = Path.Combine(Path.GetTempPath(), db.Name + ".xml");
            db.WriteConfigFile(_config);
        }

        /// <summary>
        /// Saves an employee, makes it the local default and saves a case, for tests that start
        /// Main without naming an employee. The case number is a fixed prefix plus the first four
        /// hex digits of the employee id ("N" format has no dashes), so cases made by different
        /// tests get different numbers.
        /// </summary>
        private Guid NewCaseWithDefaultEmployee()
        {
            var employee = new Employee { FullName = "Mr. A. Advocaat", ShortName = "AA" };
            employee.Save();
            Configuration.Instance.SetLocalSetting(Configuration.DEFAULT_EMPLOYEE, employee.Id.ToString());
            var @case = new Case { Name = "Jansen / Bakker", Number = "2025" + employee.Id.ToString("N").Substring(0, 4) };
            @case.Save();
            return @case.Id;
        }

        /// <summary>
        /// ExecuteScalar gives the first row's id, and each test uses a case of its own, so the one
        /// activity Main saved for it is the one read.
        /// </summary>
        private Activity ActivityOf(Guid caseId) => new Activity((Guid)_db.Raw("SELECT ActivitiesGUID FROM " + _db.Name + ".Activities WHERE ActivitiesCaseGUID=@p0", caseId.ToString()));

        /// <summary>
        /// Runs Main while a step closes the first message box; gives that box's text.
        /// </summary>
        private static string MainWithMessageBox(params string[] args)
        {
            string text = null;
            using (new Ui(() =>
                   {
                       // If no message box is open at the tick, MessageBoxText fails on the null
                       // box, and Ui reports that error when it is disposed.
                       Form box = Ui.OpenMessageBox();
                       text = Ui.MessageBoxText(box);
                       box.Close();
                   }))
            {
                IxmemexClient.Program.Main(args);
            }
            return text;
        }

        private static FlatTextBox Box(Form window, string name) => Ui.Find<FlatTextBox>(window, name);

        /// <summary>
        /// Picks a case in the window's search box as the user does: types, then leaves the box.
        /// </summary>
        private static void ChooseCase(Form window, string typed)
        {
            // Focus goes into the case box before typing and moves out after, so the box sees the
            // same enter and leave a user causes.
            window.ActiveControl = Box(window, "_textCase").TextBox;
            Box(window, "_textCase").TextBox.Text = typed;
            window.ActiveControl = Box(window, "_textDescription").TextBox;
        }

        private static void ClickSave(Form window) => Ui.FindButton(window, "Opslaan").PerformClick();

        [Fact]
        public void NewActivity_WindowTakesTheMissingMinutesAndSavesARowWithTheHourAlarm()
        {
            Guid caseId = NewCaseWithDefaultEmployee();
            // 0.25 hours is 15 minutes, so the 25 minutes typed in the window exceed it, and the
            // alarm form is expected after saving.
            new HourAlarm { CaseId = caseId, Hours = 0.25m, Message = "kwartier" }.Save();

            string caseText = null, alarm = null;
            using (new Ui(() =>
                   {
                       OnePanelForm window = Ui.Open<OnePanelForm>();
                       caseText = Box(window, "_textCase").Text;
                       Box(window, "_textDuration").TextBox.Text = "25";
                       ClickSave(window);
                   },
                   () =>
                   {
                       HourAlarmForm form = Ui.Open<HourAlarmForm>();
                       alarm = Ui.Find<Label>(form, "_labelMessage").Text;
                       Ui.Find<Button>(form, "_buttonOK").PerformClick();
                   }))
            {
                // The memo holds a backslash and an n as two characters; the assertion on Memo
                // expects them stored as a CRLF line break.
                IxmemexClient.Program.Main(new[] { "/config", _config, "/case", caseId.ToString(), "/description", "behandelen e-mail",
                    "/memo", "regel 1\\nregel 2", "/newActivity" });
            }

            // Only the start is checked, so the case box may show more text after the case name.
            Assert.StartsWith("Jansen / Bakker", caseText);
            Assert.EndsWith("kwartier", alarm);

            Activity activity = ActivityOf(caseId);
            Assert.Equal(25, activity.Duration);
            Assert.Equal("behandelen e-mail", activity.Description);
            Assert.Equal("regel 1\r\nregel 2", activity.Memo);
            Assert.Equal(DateTime.Today, activity.Date);
        }

        [Fact]
        public void NewActivity_StopwatchMinutesWithoutCaseOrDescription_WindowStaysOpenUntilTheUserGivesThem()
        {
            Guid caseId = NewCaseWithDefaultEmployee();
            string number = new Case(caseId).Number;
            string message = null;
            bool stillOpen = false;

            // The steps follow the order the windows appear: save the empty window, close the
            // refusal box, then fill in case and description on the same window and save again.
            using (new Ui(() => ClickSave(Ui.Open<OnePanelForm>()),
                   () =>
                   {
                       Form box = Ui.OpenMessageBox();
                       message = Ui.MessageBoxText(box);
                       box.Close();
                   },
                   () =>
                   {
                       OnePanelForm window = Ui.Open<OnePanelForm>();
                       stillOpen = window.Visible;
                       ChooseCase(window, number);
                       Box(window, "_textDescription").TextBox.Text = "telefoon cliënt";
                       ClickSave(window);
                   }))
            {
                IxmemexClient.Program.Main(new[] { "/config", _config, "/duration", "7", "/newActivity" });
            }

            Assert.Contains("U heeft geen omschrijving ingevoerd.", message);
            Assert.Contains("U heeft geen dossier ingevoerd.", message);
            Assert.True(stillOpen);
            Activity activity = ActivityOf(caseId);
            Assert.Equal("telefoon cliënt", activity.Description);
            Assert.Equal(7, activity.Duration);
            // Main gets no employee, so the activity must carry the default employee that
            // NewCaseWithDefaultEmployee set.
            Assert.Equal(Configuration.Instance.GetSettingAsGUID(Configuration.DEFAULT_EMPLOYEE, Guid.Empty), activity.EmployeeId);
        }

        [Fact]
        public void LicenseFile_NotXmlShowsTheLicenceMessageAndStoresNothing()
        {
            string file = Path.Combine(Path.GetTempPath(), _db.Name + ".urioslicense");
            File.WriteAllText(file, "geen licentie");

            string message = MainWithMessageBox("/config", _config, file);

            Assert.Equal("Licentiebestand '" + file + "' is niet gevonden of is geen geldig XML-bestand.", message);
            // COUNT(*) comes back as a boxed integer, so it is converted to long before comparing.
            Assert.Equal(0L, Convert.ToInt64(_db.Raw("SELECT COUNT(*) FROM " + _db.Name + ".OfficeConfiguration WHERE OfficeConfigurationKey='LicenseFile'")));
        }

        [Fact]
        public void LicenseFile_SignedWithAnotherKeyIsRefusedAndNotStored()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<License><Product><Name>Ixmemex</Name></Product><License><NumberOfFeeEarners>99</NumberOfFeeEarners>"
                + "<ExpirationDate>2099-12-31</ExpirationDate></License><User><OfficeName>Vervalst</OfficeName></User></License>");
            // A DSACryptoServiceProvider built without parameters holds a newly generated key
            // pair, so the signature is well formed but made with a key that only this test has.
            var signedXml = new SignedXml(doc) { SigningKey = new DSACryptoServiceProvider() };
            // An empty Uri references the whole document, and the enveloped transform leaves the
            // signature element out of the digest, so the signature can sit inside the root it
            // signs.
            var reference = new Reference { Uri = string.Empty };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            signedXml.ComputeSignature();
            doc.DocumentElement.AppendChild(doc.ImportNode(signedXml.GetXml(), true));
            string file = Path.Combine(Path.GetTempPath(), _db.Name + ".urioslicense");
            doc.Save(file);

            string message = MainWithMessageBox("/config", _config, file);

            Assert.Equal("Verificatie van licentiebestand is mislukt.", message);
            Assert.Equal(0L, Convert.ToInt64(_db.Raw("SELECT COUNT(*) FROM " + _db.Name + ".OfficeConfiguration WHERE OfficeConfigurationKey='LicenseFile'")));
        }
    }
}
