/*
 * Runs business-layer tests against their own MariaDB schema, which the SolneTecDatabase class
 * fixture creates once and shares with every test in the class. Each test builds and saves
 * entities, then checks what the business layer works out from them: a client's contact person
 * when the client type changes, DTO names, validation results, invoice language, case numbers,
 * transaction state after a failed settings read, and template text lookup.
 */
using System;
using System.Linq;
using Norlania.BusinessLogic;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.VariableDefinitions;
using SolneTec.DatabaseLayer.Enumerations;
using Xunit;

namespace BusinessLayerTests
{
    /// <summary>
    /// Entities and logic that read or write, on MariaDB (IXMEMEX_TEST_MYSQL).
    /// </summary>
    public class EntityTests : IClassFixture<SolneTecDatabase>
    {
        private readonly SolneTecDatabase _db;

        /// <summary>
        /// xUnit makes a new instance of the class for each test, so this constructor runs before
        /// every test and points the factory at the fixture's database from the thread that runs
        /// that test.
        /// </summary>
        public EntityTests(SolneTecDatabase db)
        {
            _db = db;
            db.Connect();
        }

        [Fact]
        public void Client_TypeSwitchKeepsThePersonAsContactPerson()
        {
            var client = new Client { Surname = "Jansen", FirstName = "Piet", LastNamePrefix = "van", Type = ClientType.PrivatePerson, Language = Language.Dutch };
            client.Save();

            // PreviousType is set to the old type before Type changes. The save is then expected
            // to turn the private person's name into exactly one contact person of the client.
            client.PreviousType = ClientType.PrivatePerson;
            client.Type = ClientType.CompanyManyContacts;
            client.Save();

            ContactPerson person = client.ContactPersons.Single();
            Assert.Equal(client.Id, person.ClientId);
            Assert.Equal("Jansen, Piet van", person.LastNameCallNameBusinessUnit);
            // The contact person is read again by id and given initials, so the formal name is
            // built as initials, prefix and surname from stored data.
            Assert.Equal("P. van Jansen", new ContactPerson(person.Id) { Initials = "P." }.FormalName);
            person.Gender = Gender.Male;
            Assert.Equal("Geachte heer Van Jansen,", person.SalutationFemaleMale);

            // Going from many contacts to one contact is expected to remove the contact person and
            // restore the surname, even though Surname was blanked just before the save.
            client.PreviousType = ClientType.CompanyManyContacts;
            client.Type = ClientType.CompanyOneContact;
            client.Surname = string.Empty;
            client.Save();
            Assert.Empty(client.ContactPersons);
            Assert.Equal("Jansen", client.Surname);
        }

        [Fact]
        public void ClientDtoReader_ListsTheContactPersonsOfACompany()
        {
            var company = new Client { CompanyName = "Acme", Type = ClientType.CompanyManyContacts };
            company.Save();
            var person = new ContactPerson { Surname = "Pieters", Initials = "K.", ClientId = company.Id };
            person.Save();

            // The reader is expected to list a company's contact person as a row keyed by the
            // person's id, with the name built as "surname, initials".
            var contact = SolneTec.BusinessLayer.DTOs.Readers.ClientDtoReader.Read().Single(dto => dto.Id == person.Id);
            Assert.Equal("Pieters, K.", contact.Name);
        }

        [Fact]
        public void ContactPerson_MissingIdThrowsDataNotFound()
        {
            // A new random Guid matches no row, so loading by id is expected to throw.
            Assert.Throws<Norlania.DataAccess.DataNotFoundException>(() => new ContactPerson(Guid.NewGuid()));
        }

        [Fact]
        public void ActivityAbbreviation_ValidateBlocksSpaceAndEmptyDescription()
        {
            // The code contains a space and no Name is set. Both problems are expected to be
            // reported: two messages at DataMissing.
            var abbreviation = new ActivityAbbreviation { Code = "tel gesprek" };
            DataValidation validation = abbreviation.Validate();
            Assert.Equal(DataValidationEnumeration.DataMissing, validation.Validation);
            Assert.Equal(2, validation.MessageCount);
        }

        [Fact]
        public void ConceptInvoice_FollowsTheClientsLanguage()
        {
            var client = new Client { Surname = "Smith", Language = Language.English };
            client.Save();
            var concept = new DebetConceptInvoice { ClientId = client.Id, UseClientLanguage = true };
            Assert.True(concept.UseClientLanguage);
            Assert.Equal(Language.English, concept.Language);
        }

        [Fact]
        public void NumberGenerator_EnglishYearCodeCountsPerYear()
        {
            // Counting per year, with the pattern a four-digit year, a dash and a three-digit
            // counter. For 1 May 2026 the first number is 2026-001. Once that number is claimed,
            // the next is 2026-002, and a date one year later starts again at 2027-001.
            SolneTec.BusinessLayer.Configuration.Instance.SetOfficeSetting("CaseNumberPerPeriod", ((int)DateTools.PeriodEnumeration.Year).ToString());
            SolneTec.BusinessLayer.Configuration.Instance.SetOfficeSetting("CaseNumberPattern", "[YYYY]-[NNN]");
            var generator = SolneTec.BusinessLayer.NumberGenerator.Instance;
            var date = new DateTime(2026, 5, 1);

            string first = generator.GenerateNewCaseNumber(date, Guid.Empty, Guid.Empty, Guid.Empty);
            Assert.Equal("2026-001", first);
            Assert.True(generator.ClaimCaseNumber(first, Guid.NewGuid()));
            Assert.Equal("2026-002", generator.GenerateNewCaseNumber(date, Guid.Empty, Guid.Empty, Guid.Empty));
            Assert.Equal("2027-001", generator.GenerateNewCaseNumber(date.AddYears(1), Guid.Empty, Guid.Empty, Guid.Empty));
        }

        [Fact]
        public void Office_UnreadableSettingsLeaveNoTransactionOpen()
        {
            // Clearing the cache makes Office.Instance read the settings from the database again
            // rather than return a cached instance.
            SolneTec.BusinessLayer.Office.CleanCache();
            // Renaming the table makes the settings read fail. The finally block puts the name
            // back so the other tests sharing this database still find the table.
            _db.Raw("RENAME TABLE " + _db.Name + ".OfficeConfiguration TO " + _db.Name + ".OfficeConfigurationAway");
            try
            {
                Assert.ThrowsAny<Exception>(() => SolneTec.BusinessLayer.Office.Instance);
            }
            finally
            {
                _db.Raw("RENAME TABLE " + _db.Name + ".OfficeConfigurationAway TO " + _db.Name + ".OfficeConfiguration");
            }
            // The failed load must not leave the shared factory inside a transaction.
            Assert.False(Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.InTransaction);
        }

        [Fact]
        public void TemplateTexts_KeyIsFoundWhateverItsCase()
        {
            // The same key in different case resolves in both languages, each giving its own text.
            Assert.Equal("Salaris", TemplateTextVariables.GetInstance(Language.Dutch).GetValue("t.+Salary"));
            Assert.Equal("Fee", TemplateTextVariables.GetInstance(Language.EnglishUnitedKingdom).GetValue("t.+salary"));
        }
    }
}
