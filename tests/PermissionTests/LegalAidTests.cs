/*
 * Exports the relationship between one case and its client to a legal-aid request XML file, then
 * reads the file back and checks how client data is written there. Gender comes out as a word and
 * initials lose their dots. The postal code loses its space, the house number is split from its
 * suffix, and phone numbers are stripped of separators. The test sits in the shared
 * PermissionTests database collection, so it connects in its constructor and runs one at a time
 * with the other tests of that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using BusinessLayerTests;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Export.Debtors;
using SolneTec.DatabaseLayer.Enumerations;
using Xunit;

namespace PermissionTests
{
    [Collection(Office.Database)]
    public class LegalAidTests
    {
        public LegalAidTests(SolneTecDatabase db)
        {
            db.Connect();
        }

        [Fact]
        public void RvRFileHoldsTheClientOfTheCase()
        {
            var client = new Client { Surname = "Jansen", Initials = "A.B.", LastNamePrefix = "de", Gender = Gender.Female, BirthDate = new DateTime(1980, 5, 17),
                                      SocialSecurityNumber = "111222333", PostalCode = "1234 AB", HouseNumber = "12a", Country = "NL", Language = Language.Dutch };
            client.AddContact(ContactInformationTypeEnumeration.Phone, "020-12345");
            client.AddContact(ContactInformationTypeEnumeration.Phone, "020-1234567");
            client.AddContact(ContactInformationTypeEnumeration.Mobile, "+31 6-12345678");
            client.Save();
            var lawyer = new Employee { FullName = "Mr. N. Advocaat", ShortName = "NA" };
            lawyer.Save();
            // The case number is the first eight hex digits of a new Guid, so each run on the
            // shared database saves a number not used before.
            var @case = new Case { Name = "Jansen / huur", Number = Guid.NewGuid().ToString("N").Substring(0, 8), EmployeeId = lawyer.Id };
            @case.AddParty(client.Id, client, 1m, Trivalent.False, Role.RoleNumberClient);
            @case.Save();
            // A Guid in the temp file name keeps repeated or overlapping runs from writing to the
            // same file.
            string file = Path.Combine(Path.GetTempPath(), "ixmemex-rvr-" + Guid.NewGuid().ToString("N") + ".xml");

            // The case is loaded again by id so the export sees the party as saved. Single throws
            // unless exactly one relationship came back.
            var export = new ExportDebtorsToRvR(new Case(@case.Id).GetAllPartyRelationships().Single(), LegalAidLawArea.Civilian) { FileName = file };
            export.CreateExportFile();
            try
            {
                // A null ErrorMessage shows the export ran through; the XML checks below assume it
                // did.
                Assert.Null(export.ErrorMessage);
                var xml = new XmlDocument();
                xml.Load(file);
                XmlNode request = xml.SelectSingleNode("/AanvraagToevoeging/AanvraagToevoegingCiviel");
                // The children of the client element come in this order: gender, birth date,
                // social security number, surname, initials and prefix.
                Assert.Equal("Vrouw|1980-05-17|111222333|Jansen|AB|de", string.Join("|", request["client"].ChildNodes.Cast<XmlNode>().Select(node => node.InnerText)));
                Assert.Equal("NL|1234AB|12|a", string.Join("|", request["postadres"].ChildNodes.Cast<XmlNode>().Select(node => node.InnerText)));
                // Of the two Phone contacts, the one that becomes ten digits once the dash is
                // removed is the one written here.
                Assert.Equal("0201234567", request["telefoonnummer"].InnerText);
                Assert.Equal("0612345678", request["mobiele_telefoon"].InnerText);
                // The schema location is read in the XML Schema instance namespace, where
                // noNamespaceSchemaLocation is defined.
                Assert.Equal("XMLimport_MijnRvR.xsd", xml.DocumentElement.GetAttribute("noNamespaceSchemaLocation", "http://www.w3.org/2001/XMLSchema-instance"));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
