/*
 * Checks clients, contact persons, cases, case folders and settings against one database that all
 * tests in the class share through the fixture. Entities are saved through the business layer and
 * often read back through lists and filters. Some checks go straight to the tables through Raw to
 * see how rows are stored. Settings go through Configuration.Instance and persist in that shared
 * database, so a test that changes a setting other tests rely on resets it in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using BusinessLayerTests;
using Norlania.BusinessLogic;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Crypto;
using Norlania.Library.DataTypes;
using SolneTec;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.Modules.Documents;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ClientCaseTests
{
    /// <summary>
    /// Clients, contact persons and cases with their folders, and the settings they rest on, on
    /// MariaDB (IXMEMEX_TEST_MYSQL).
    /// </summary>
    public class ClientCaseTests : IClassFixture<SolneTecDatabase>
    {
        private readonly SolneTecDatabase _db;

        public ClientCaseTests(SolneTecDatabase db)
        {
            _db = db;
            // Connects on the test's own thread before any entity is saved or read.
            db.Connect();
        }

        [Fact]
        public void ClientWithContactPersonAndCase_IsSavedFoundAndSoftDeleted()
        {
            var client = new Client { CompanyName = "Bakkerij De Korenaar", Type = ClientType.CompanyManyContacts, City = "Utrecht", Number = "D-4711" };
            Assert.Equal(DataValidationEnumeration.DataOK, client.Validate().Validation);
            client.Save();
            var person = new ContactPerson { Surname = "Visser", FirstName = "Anna", ClientId = client.Id };
            person.Save();
            var matter = new Case { Name = "Huurgeschil Korenaar", Number = "2026-0042" };
            // The party links the client as client role with a reference and a contact person,
            // which are read back below through CaseClient.
            matter.AddParty(client.Id, client, 1m, Trivalent.False, Role.RoleNumberClient, "ref 12", person.Id);
            matter.Save();

            var clients = new ClientList();
            // Part of the number is enough, and the city matches in a different letter case.
            clients.ReadList(new ClientFilter { Number = "4711", City = "utrecht" });
            Client found = Assert.Single(clients);
            Assert.Equal("Bakkerij De Korenaar", found.CompanyName);
            // The contact person's name reads as surname, comma, first name.
            Assert.Equal("Visser, Anna", found.ContactPersons.Single().LastNameCallNameBusinessUnit);

            var cases = new CaseList();
            cases.ReadList(new CaseFilter { Number = "0042", ClientId = client.Id });
            Case foundCase = Assert.Single(cases);
            CaseClient party = CaseClient.GetByClientAndCaseId(client.Id, foundCase.Id);
            Assert.Equal(person.Id, party.ContactPerson.Id);
            Assert.Equal("ref 12", party.YourReference);

            // Deletion is soft: lists stop returning the client, but its row stays with the
            // deleted flag set to 1.
            client.Delete();
            clients.ReadList(new ClientFilter { Number = "4711" });
            Assert.Empty(clients);
            // Convert.ToInt64 keeps the check independent of which integer type the driver returns
            // for the flag.
            Assert.Equal(1L, Convert.ToInt64(_db.Raw("SELECT ClientsIsDeleted FROM " + _db.Name + ".Clients WHERE ClientsGUID = @p0", client.Id.ToString())));
        }

        [Fact]
        public void NewCase_GetsItsFolderFromTheTemplate_IsRenamedAndMovedToTheArchive()
        {
            string root = Path.Combine(Path.GetTempPath(), "ixmemex-" + Guid.NewGuid().ToString("N"));
            string baseFolder = Path.Combine(root, "Dossiers"), archive = Path.Combine(root, "Archief");
            Directory.CreateDirectory(baseFolder);
            Directory.CreateDirectory(archive);
            var settings = Configuration.Instance;
            settings.SetOfficeSetting(Configuration.LETTER_CASE_BASE_FOLDER, baseFolder);
            settings.SetOfficeSetting(Configuration.LETTER_CASE_ARCHIVE_FOLDER, archive);
            // The template puts the current year above a folder named from the case number and
            // name, so case 2026/7 Huur lands in <year>/2026_7 Huur.
            settings.SetOfficeSetting(Configuration.LETTER_CASE_FOLDER_TEMPLATE, "[JJJJ]" + Path.DirectorySeparatorChar + "[NUMMER] [NAAM]");
            settings.SetOfficeSetting(Configuration.LETTER_CREATE_NEW_CASE_FOLDER_ON_ENTERING_NEW_CASE, true);
            string year = DateTime.Now.ToString("yyyy");
            // A move that fails asks what to do in a modal dialog; closing it (cancel) fails the test instead of hanging it.
            var guard = new Timer { Interval = 10000 };
            // The tick is handled by the message loop that a modal dialog runs, so the guard can
            // close such a dialog while it waits.
            guard.Tick += (sender, e) => Application.OpenForms.Cast<Form>().ToList().ForEach(form => form.Close());
            guard.Start();
            try
            {
                var matter = new Case { Name = "Huur", Number = "2026/7" };
                matter.Save(out var errors);
                Assert.Empty(errors);
                // The slash in the case number becomes an underscore in the folder name, and the
                // year comes from the current date, not from the case number.
                string folder = Path.Combine(baseFolder, year, "2026_7 Huur");
                Assert.True(Directory.Exists(folder));
                Assert.Equal(folder, new Case(matter.Id).DocumentsFolder);

                matter.Name = "Huurgeschil";
                // The folder is renamed from the changed name before the case is saved.
                Assert.True(CaseFolders.Instance.RenameCaseFolder(matter));
                matter.Save();
                folder = Path.Combine(baseFolder, year, "2026_7 Huurgeschil");
                Assert.True(Directory.Exists(folder));

                // The move keeps the year subfolder under the archive root, and the new path is
                // saved on the case.
                Assert.True(CaseFolders.Instance.MoveCaseFolderToOrFromArchiveFolder(matter, (int)CasePhase.PhaseArchive));
                matter.SetPhase((int)CasePhase.PhaseArchive);
                string archived = Path.Combine(archive, year, "2026_7 Huurgeschil");
                Assert.True(Directory.Exists(archived));
                Assert.False(Directory.Exists(folder));
                Assert.Equal(archived, new Case(matter.Id).DocumentsFolder);
            }
            finally
            {
                guard.Dispose();
                // The create-folder setting is reset here, because settings live in the shared
                // database and later tests would otherwise create folders.
                settings.SetOfficeSetting(Configuration.LETTER_CREATE_NEW_CASE_FOLDER_ON_ENTERING_NEW_CASE, false);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void Settings_ReadBackAsWritten_SecretsStoredEncrypted()
        {
            var settings = Configuration.Instance;
            settings.SetOfficeSetting(Configuration.OFFICE_NAME, "Advocatenkantoor Één & Co");
            settings.SetOfficeSetting(Configuration.TIQTIME_PASSWORD, "geheim'wachtwoord");
            settings.SetLocalSetting(Configuration.VIAVOIP_USERNAME, "gebruiker");
            // A point is stored as a local setting and read back with Point.Empty as the fallback.
            settings.SetLocalSetting(Configuration.STOPWATCH_LOCATION, new System.Drawing.Point(120, 340));

            Assert.Equal("Advocatenkantoor Één & Co", settings.GetSetting(Configuration.OFFICE_NAME));
            // A quote in the value comes back unchanged.
            Assert.Equal("geheim'wachtwoord", settings.GetSetting(Configuration.TIQTIME_PASSWORD));
            Assert.Equal("gebruiker", settings.GetSetting(Configuration.VIAVOIP_USERNAME));
            Assert.Equal(new System.Drawing.Point(120, 340), settings.GetSettingAsPoint(Configuration.STOPWATCH_LOCATION, System.Drawing.Point.Empty));

            var stored = (string)_db.Raw("SELECT OfficeConfigurationValue FROM " + _db.Name + ".OfficeConfiguration WHERE OfficeConfigurationKey = @p0", Configuration.TIQTIME_PASSWORD);
            // The password and the VoIP user name are read back as plain text but stored encrypted
            // in their tables.
            Assert.True(new StringEncryption().IsEncrypted(stored));
            stored = (string)_db.Raw("SELECT LocalConfigurationValue FROM " + _db.Name + ".LocalConfiguration WHERE LocalConfigurationKey = @p0", Configuration.VIAVOIP_USERNAME);
            Assert.True(new StringEncryption().IsEncrypted(stored));
        }

        [Fact]
        public void ConfigFile_ReadBackAsWrittenAtTheNextStart()
        {
            string file = Path.Combine(Path.GetTempPath(), "ixmemex-config-" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                LocalConfig written = NewLocalConfig(file);
                // The password contains a semicolon, the separator of connection strings, and must
                // still come back whole.
                written.SetIxmemexCloudDatabaseConnectionString("kantoor", "p@ss;word");
                written.WriteValue("BackgroundColor", "#336699");

                // The connection string is stored encrypted in the file's mysqlconnectionstring
                // element.
                string stored = new XmlDocument { InnerXml = File.ReadAllText(file) }.DocumentElement["mysqlconnectionstring"].InnerText;
                Assert.True(new StringEncryption().IsEncrypted(stored));

                var factory = new DataCommandFactory();
                // A second instance on a fresh factory reads the file the way a new start would,
                // and sets that factory's backend.
                LocalConfig read = NewLocalConfig(file, factory);
                Assert.Equal(DataCommandFactoryBase.DatabaseBackend.MySQL, factory.Backend);
                Assert.Equal("kantoor", read.UserId);
                Assert.Equal("p@ss;word", read.Password);
                Assert.True(read.UseIxmemexCloudDatabase);
                Assert.Equal(System.Drawing.ColorTranslator.FromHtml("#336699"), read.GetColor("BackgroundColor", System.Drawing.Color.Empty));
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// A LocalConfig as a program start makes it (the singleton is left alone), on its own factory.
        /// </summary>
        private static LocalConfig NewLocalConfig(string file, DataCommandFactory factory = null)
        {
            // The true argument lets Activator use a non-public constructor, which gives a
            // separate instance from the shared one.
            var config = (LocalConfig)Activator.CreateInstance(typeof(LocalConfig), true);
            config.ConfigFile = file;
            // ConfigFile is set before Init so Init reads and writes that file.
            config.Init(factory ?? new DataCommandFactory());
            return config;
        }

        [Fact]
        public void CaseParty_ChangingOnlyTheInvoiceAddressesIsSaved()
        {
            var client = new Client { CompanyName = "Garage Noord", Type = ClientType.CompanyManyContacts };
            client.Save();
            var matter = new Case { Name = "Garage Noord / levering", Number = "2026-0077" };
            Guid party = matter.AddParty(client.Id, client, 1m, Trivalent.False, Role.RoleNumberClient);
            matter.Save();

            // The case is read back from the database so the update is applied to a stored party.
            matter = new Case(matter.Id);
            // Only the invoice e-mail differs from the stored party: reference and last field
            // empty, no contact person.
            matter.UpdateClientRelationship(party, client.Id, client, 1m, Trivalent.False, Role.RoleNumberClient, string.Empty, Guid.Empty, "facturen@garagenoord.nl", string.Empty);
            matter.Save();
            Assert.Equal("facturen@garagenoord.nl", CaseClient.GetByClientAndCaseId(client.Id, matter.Id).SendInvoiceTo);
        }

        [Fact]
        public void Client_WithoutSurnameOrCompanyNameIsInvalid()
        {
            var validation = new Client { FirstName = "Piet" }.Validate();
            Assert.Equal(DataValidationEnumeration.DataInvalid, validation.Validation);
            // A first name alone is not enough; the single message is for the missing surname or
            // company name.
            Assert.Equal(1, validation.MessageCount);
            Assert.Equal(DataValidationEnumeration.DataOK, new Client { Surname = "Jansen" }.Validate().Validation);
        }

        [Fact]
        public void FolderPatternCodes_FillCaseAndDateCodes()
        {
            var matter = new Case { Name = "Huur", Number = "2026/7" };
            // A case with no employee and no category fills those codes with placeholder texts.
            Assert.Equal("2026_7 Huur (geen medewerker) (geen categorie)",
                FolderPatternCodes.ReplacePatternCodes("[NUMMER] [NAAM] [ADV] [CAT]", matter));
            Assert.Equal("2024 24 2 2 05 03",
                FolderPatternCodes.ReplacePatternCodes("[JJJJ] [JJ] [K] [Q] [MM] [DD]", new DateTime(2024, 5, 3)));
            // The root folder is the part of the template before the first code.
            Assert.Equal("D:\\Dossiers", FolderPatternCodes.GetRootFolder("D:\\Dossiers\\[JJJJ]\\[NAAM]"));
        }

        [Fact]
        public void ClientFilter_SearchTextIsTakenLiterally()
        {
            new Client { Surname = "Müller", City = "Düsseldorf", Number = "K_100" }.Save();
            new Client { Surname = "Muller", City = "Düsseldorf", Number = "Kx100" }.Save();

            var clients = new ClientList();
            // The underscore in the search text matches only an underscore, so the client numbered
            // Kx100 stays out.
            clients.ReadList(new ClientFilter { Number = "K_1" });
            Assert.Equal(new[] { "Müller" }, clients.Select(c => c.Surname));
            clients.ReadList(new ClientFilter { City = "düssel", Number = "100" });
            // Both clients match: a lower-case, accented part of the city and a part of the
            // number.
            Assert.Equal(2, clients.Count);
        }

        /// <summary>
        /// A document that a word processor holds open is still read (copied, sent) from the case folder.
        /// </summary>
        [Fact]
        public void CaseDocument_IsReadWhileAnotherProgramHasItOpen()
        {
            string file = Path.Combine(Path.GetTempPath(), "ixmemex-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, "brief");
            try
            {
                // The stream holds the file open for reading and writing while it lets others read
                // and write it too.
                using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                    Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(file)), FolderManagement.FileToBase64String(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
