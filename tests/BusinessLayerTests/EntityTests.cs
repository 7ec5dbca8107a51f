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
        public EntityTests(SolneTecDatabase db)
        {
            db.Connect();
        }

        [Fact]
        public void Client_TypeSwitchKeepsThePersonAsContactPerson()
        {
            var client = new Client { Surname = "Jansen", FirstName = "Piet", LastNamePrefix = "van", Type = ClientType.PrivatePerson, Language = Language.Dutch };
            client.Save();

            client.PreviousType = ClientType.PrivatePerson;
            client.Type = ClientType.CompanyManyContacts;
            client.Save();

            ContactPerson person = client.ContactPersons.Single();
            Assert.Equal(client.Id, person.ClientId);
            Assert.Equal("Jansen, Piet van", person.LastNameCallNameBusinessUnit);
            Assert.Equal("P. van Jansen", new ContactPerson(person.Id) { Initials = "P." }.FormalName);
            person.Gender = Gender.Male;
            Assert.Equal("Geachte heer Van Jansen,", person.SalutationFemaleMale);

            client.PreviousType = ClientType.CompanyManyContacts;
            client.Type = ClientType.CompanyOneContact;
            client.Surname = string.Empty;
            client.Save();
            Assert.Empty(client.ContactPersons);
            Assert.Equal("Jansen", client.Surname);
        }

        [Fact]
        public void ContactPerson_MissingIdThrowsDataNotFound()
        {
            Assert.Throws<Norlania.DataAccess.DataNotFoundException>(() => new ContactPerson(Guid.NewGuid()));
        }

        [Fact]
        public void ActivityAbbreviation_ValidateBlocksSpaceAndEmptyDescription()
        {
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
        public void TemplateTexts_KeyIsFoundWhateverItsCase()
        {
            Assert.Equal("Salaris", TemplateTextVariables.GetInstance(Language.Dutch).GetValue("t.+Salary"));
            Assert.Equal("Fee", TemplateTextVariables.GetInstance(Language.EnglishUnitedKingdom).GetValue("t.+salary"));
        }
    }
}
