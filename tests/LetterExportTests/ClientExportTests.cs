/*
 * Runs the client list's Excel and CSV exports on clients saved in the database and reads the
 * written files back. Export shows a form for the export to work from, and a Ui object given the
 * file path and a close-message-box action lives for the whole export, for its save dialog and its
 * question afterwards. Each test writes to its own temporary file and deletes it.
 */
using BusinessLayerTests;
using DialogTests;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.Enumerations;
using Xunit;

namespace LetterExportTests
{
    /// <summary>
    /// The client list's exports for a mail merge (Excel) and for a mailing list (CSV), with their save dialog and
    /// "open now?" question, on MariaDB.
    /// </summary>
    [Collection("database")]
    public class ClientExportTests
    {
        private readonly SolneTecDatabase _db;

        public ClientExportTests(SolneTecDatabase db)
        {
            _db = db;
            db.Connect();
        }

        /// <summary>
        /// Both using blocks end when export returns, so the Ui object and the form are disposed
        /// before the caller reads the file.
        /// </summary>
        private static void Export(Action<Control> export, string file)
        {
            using (var form = new Form())
            using (new Ui(Ui.SaveAs(file), () => Ui.CloseMessageBox()))
            {
                form.Show();
                export(form);
            }
        }

        private Client Jansen()
        {
            // Jansen has no company name, so the first Excel column stays empty; Gender.Male gives
            // "Dhr." in the MwDhr column.
            var client = new Client { Surname = "Jansen", FirstName = "Piet", Initials = "P.", Gender = Gender.Male, StreetName = "Oudegracht", HouseNumber = "12", PostalCode = "3511 AB", City = "Utrecht", Country = "NL" };
            // The email is a contact entry, not a field of the client, and ends up in the Email
            // column.
            client.AddContact(ContactInformationTypeEnumeration.Email, "piet@jansen.example");
            client.Save();
            return client;
        }

        [Fact]
        public void MailMergeExcel_HasAHeadAndARowPerClient()
        {
            Client client = Jansen();
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");

            Export(form => ClientLogic.ExportToXlsxForMicrosoftWordMailMerge(form, new[] { client.Id }), file);

            using (var workbook = new XLWorkbook(file))
            {
                IXLWorksheet sheet = workbook.Worksheet(1);
                Assert.Equal(new[] { "Bedrijfsnaam", "Aanhef", "MwDhr", "Naam", "Straat", "Nummer", "Postcode", "Plaats", "Staat", "Land", "Email" },
                             sheet.Row(1).Cells(1, 11).Select(cell => cell.GetString()));
                Assert.Equal(new[] { "", client.SalutationFemaleMale, "Dhr.", client.FormalName, "Oudegracht", "12", "3511 AB", "Utrecht", "", "NL", "piet@jansen.example" },
                             sheet.Row(2).Cells(1, 11).Select(cell => cell.GetString()));
                // Row 1 is the head and row 2 the one client; no other row is used.
                Assert.Equal(2, sheet.RowsUsed().Count());
            }
            File.Delete(file);
        }

        [Fact]
        public void MailingListCsv_HasALinePerAddressOfTheClientAndItsContactPersons()
        {
            Client person = Jansen();
            // The comma in the company name tests the CSV quoting: the name must stay one field.
            var company = new Client { CompanyName = "Bakkerij Korenaar, Zuid", Type = ClientType.CompanyManyContacts };
            company.AddContact(ContactInformationTypeEnumeration.Email, "info@korenaar.example");
            company.Save();
            var contact = new ContactPerson { Surname = "Visser", FirstName = "Anna", ClientId = company.Id };
            contact.Save();
            // The contact person's email is inserted straight into the table, with both the
            // company's GUID and the contact person's GUID; the type value 3 is written as it
            // stands.
            _db.Raw("INSERT INTO " + _db.Name + ".ContactInformation (ContactInformationGUID, ContactInformationClientGUID, ContactInformationContactPersonGUID, ContactInformationType, ContactInformationData) VALUES (@p0, @p1, @p2, 3, @p3)",
                    Guid.NewGuid().ToString(), company.Id.ToString(), contact.Id.ToString(), "anna@korenaar.example");
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");

            // The person gives one line; the company gives one for itself and one for its contact
            // person.
            Export(form => ClientLogic.ExportToCsvForMailchimp(form, new[] { person.Id, company.Id }), file);

            // The file is deleted before the assertions, so a failing assertion leaves no file
            // behind.
            string[] lines = File.ReadAllLines(file);
            File.Delete(file);
            Assert.Equal("\"Email Address\",\"First Name\",\"Last Name\"", lines[0]);
            // Lines are sorted before comparing, so the export order does not count; the company
            // line has an empty first name and the company name as last name.
            Assert.Equal(new[]
                         {
                             "\"anna@korenaar.example\",\"Anna\",\"Visser\"",
                             "\"info@korenaar.example\",\"\",\"Bakkerij Korenaar, Zuid\"",
                             "\"piet@jansen.example\",\"Piet\",\"Jansen\"",
                         },
                         lines.Skip(1).OrderBy(line => line));
        }
    }
}
