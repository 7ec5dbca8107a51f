/*
 * Builds client DTOs from the database. Read returns one flat contact list from three queries run
 * in order. The first covers clients with a company name, the second clients with a surname, and
 * the third the contact persons of clients of the CompanyManyContacts type. Every row gets a role
 * name from the correlated subquery that SelectRoleByClientId builds, and the same optional filter
 * is applied to all three queries. ReadClientDetails instead builds a Client entity from an id and
 * copies its address, cases, phone numbers, email addresses and extra addresses into a
 * ClientDetailDTO. Email addresses are normalised by ValidEmailAddress on the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.BusinessLayer.DTOs.Case;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.DTOs.Readers
{
    public static class ClientDtoReader
    {
        private static readonly string ClientsTable = ClientCrud.Instance.TableName;
        private static readonly string CaseForClientTable = CaseClientRelationshipCrud.Instance.TableName;
        private static readonly string ContactPersonsTable = ContactPersonCrud.Instance.TableName;
        private static readonly string RolesTable = RoleCrud.Instance.TableName;
        /// <summary>
        /// These instances are used only to get column name suffixes through DatabaseField.
        /// </summary>
        private static readonly ClientData DummyClient = new ClientData();
        private static readonly ContactPersonData DummyContactPerson = new ContactPersonData();
        private static readonly RoleData DummyRole = new RoleData();
        private static readonly CaseClientRelationship DummyCaseClient = new CaseClientRelationship();

        /// <summary>
        /// A client with both a company name and a surname appears twice, once from each of the
        /// first two queries. Results come in query order and are not sorted.
        /// </summary>
        public static ICollection<DTOs.Client.ContactDTO> Read(IDataFilter filter = null)
        {
            var result = new List<DTOs.Client.ContactDTO>();
            using (IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                command.TableName = ClientsTable;
                command.AddField($"{ClientsTable}GUID");
                command.AddField($"{ClientsTable}{DummyClient.CompanyName.DatabaseField}");
                command.AddField($"{ClientsTable}{DummyClient.CompanyNamePrefix.DatabaseField}");
                // Role is the top row of the SelectRoleByClientId subquery, correlated on this
                // row's client GUID column.
                command.AddTop1As(SelectRoleByClientId($"{ClientsTable}GUID"), "Role");
                command.Where.AddWhere("ClientsIsDeleted", false);
                // Only clients with a company name come from this query; clients with a surname
                // come from the next one.
                command.Where.AddWhereIsNotNullOrStringEmpty($"{ClientsTable}{DummyClient.CompanyName.DatabaseField}");
                if (filter != null)
                {
                    // The same filter is applied to each of the three commands, so its clauses
                    // must name columns that exist in every one of them.
                    filter.SetWhereClauses(command);
                }

                command.Execute();
                while (command.Read())
                {
                    Guid id = command.GetGuid($"{ClientsTable}GUID");
                    string name = command.GetString($"{ClientsTable}{DummyClient.CompanyName.DatabaseField}");
                    string companyNamePrefix = command.GetString($"{ClientsTable}{DummyClient.CompanyNamePrefix.DatabaseField}");
                    // Example: name "Acme" with prefix "The" becomes "Acme, The". A blank or
                    // whitespace prefix leaves the name unchanged.
                    if (!string.IsNullOrWhiteSpace(companyNamePrefix))
                    {
                        name = $"{name}, {companyNamePrefix}";
                    }
                    string role = command.GetString("Role");
                    result.Add(new DTOs.Client.ContactDTO { Id = id, Name = name, Role = role });
                }
            }

            using (IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                command.TableName = ClientsTable;
                command.AddField($"{ClientsTable}GUID");
                command.AddField($"{ClientsTable}{DummyClient.Surname.DatabaseField}");
                command.AddField($"{ClientsTable}{DummyClient.Initials.DatabaseField}");
                command.AddField($"{ClientsTable}{DummyClient.SurnamePrefix.DatabaseField}");
                command.AddTop1As(SelectRoleByClientId($"{ClientsTable}GUID"), "Role");
                command.Where.AddWhere("ClientsIsDeleted", false);
                // Clients with a null or empty surname are left out of this query.
                command.Where.AddWhereIsNotNullOrStringEmpty($"{ClientsTable}{DummyClient.Surname.DatabaseField}");
                if (filter != null)
                {
                    filter.SetWhereClauses(command);
                }

                command.Execute();
                while (command.Read())
                {
                    Guid id = command.GetGuid($"{ClientsTable}GUID");
                    string name = command.GetString($"{ClientsTable}{DummyClient.Surname.DatabaseField}");
                    string initials = command.GetString($"{ClientsTable}{DummyClient.Initials.DatabaseField}");
                    string surnamePrefix = command.GetString($"{ClientsTable}{DummyClient.SurnamePrefix.DatabaseField}");
                    // Example with both parts: surname "Berg", initials "J." and prefix "van" give
                    // "Berg, J. van". With both parts blank, the bare surname is kept.
                    if (!string.IsNullOrWhiteSpace(surnamePrefix) || !string.IsNullOrWhiteSpace(initials))
                    {
                        name = $"{name}, {Norlania.Library.DataTypes.StringTools.JoinSkipEmpty(" ", initials, surnamePrefix)}";
                    }
                    string role = command.GetString("Role");
                    result.Add(new DTOs.Client.ContactDTO { Id = id, Name = name, Role = role });
                }
            }

            using (IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                // Comma join with the client GUID equality below acts as an inner join.
                command.TableName = $"{ClientsTable}, {ContactPersonsTable}";
                // The Id here is the contact person's GUID, not the client's. Nothing in
                // ContactDTO tells these entries apart from client entries.
                command.AddField($"{ContactPersonsTable}GUID");
                command.AddField($"{ContactPersonsTable}{DummyContactPerson.Surname.DatabaseField}");
                command.AddField($"{ContactPersonsTable}{DummyContactPerson.Initials.DatabaseField}");
                command.AddField($"{ContactPersonsTable}{DummyContactPerson.SurnamePrefix.DatabaseField}");
                // The role is the one of the client the contact person belongs to.
                command.AddTop1As(SelectRoleByClientId($"{ClientsTable}GUID"), "Role");
                // Each contact person is paired with its own client row through its client id
                // field.
                command.Where.AddWhere($"{ContactPersonsTable}{DummyContactPerson.ClientId.DatabaseField}={ClientsTable}GUID");
                command.Where.AddWhere("ContactPersonsIsDeleted", false);
                // Only clients of the CompanyManyContacts type contribute contact persons here;
                // contact persons of other client types are not listed.
                command.Where.AddWhere($"{ClientsTable}{DummyClient.Type.DatabaseField}", DatabaseLayer.Enumerations.ClientType.CompanyManyContacts);
                command.Where.AddWhere("ClientsIsDeleted", false);
                // Contact persons without a surname are skipped.
                command.Where.AddWhereIsNotNullOrStringEmpty($"{ContactPersonsTable}{DummyContactPerson.Surname.DatabaseField}");
                if (filter != null)
                {
                    filter.SetWhereClauses(command);
                }

                command.Execute();
                while (command.Read())
                {
                    Guid id = command.GetGuid($"{ContactPersonsTable}GUID");
                    string name = command.GetString($"{ContactPersonsTable}{DummyContactPerson.Surname.DatabaseField}");
                    string initials = command.GetString($"{ContactPersonsTable}{DummyContactPerson.Initials.DatabaseField}");
                    string surnamePrefix = command.GetString($"{ContactPersonsTable}{DummyContactPerson.SurnamePrefix.DatabaseField}");
                    if (!string.IsNullOrWhiteSpace(surnamePrefix) || !string.IsNullOrWhiteSpace(initials))
                    {
                        // Formatted the same way as client surnames above: surname, a comma, then
                        // the non-empty initials and prefix.
                        name = $"{name}, {Norlania.Library.DataTypes.StringTools.JoinSkipEmpty(" ", initials, surnamePrefix)}";
                    }
                    string role = command.GetString("Role");
                    result.Add(new DTOs.Client.ContactDTO { Id = id, Name = name, Role = role });
                }
            }

            // This is the concatenation of the three result sets in the order they were read.
            return result;
        }

        /// <summary>
        /// An empty GUID returns null without touching the database. Any other id is passed to the
        /// Client entity constructor, and its values are mapped into the DTO.
        /// </summary>
        public static DTOs.Client.ClientDetailDTO ReadClientDetails(Guid id)
        {
            if (id == Guid.Empty)
            {
                return null;
            }

            Entities.Client dbClient = new Entities.Client(id);
            // Both the main address and every extra address get their route from
            // ClientLogic.GetUrlForRouteFromCurrentLocation with street, house number and city.
            // Each case relationship becomes a CaseDTO with the case's id, name and number; the
            // relationship's role is not carried over.
            var dtoClient = new DTOs.Client.ClientDetailDTO
            {
                Id = dbClient.Id,
                Address = dbClient.FormattedAddress,
                Name = dbClient.CompanyOrPersonFullName,
                Route = ClientLogic.GetUrlForRouteFromCurrentLocation(dbClient.StreetName, dbClient.HouseNumber,
                    dbClient.City),
                Cases = dbClient.GetAllCaseRelationships().Select(caseRelationship =>
                    new CaseDTO
                    {
                        Id = caseRelationship.Case.Id,
                        Name = caseRelationship.Case.Name,
                        Number = caseRelationship.Case.Number
                    }).ToList()
            };

            foreach (ContactInformationWithContactPerson contactInformation in dbClient.GetAllTelephoneNumbersWithContactPerson())
            {
                dtoClient.PhoneNumbers.Add(new DTOs.Client.ContactDetailsWithContactPerson()
                {
                    ContactInformation = contactInformation.ContactInformation,
                    ContactPersonName = contactInformation.ContactPersonName,
                });
            }

            // An address that ValidEmailAddress rejects still yields an entry, with empty
            // ContactInformation but the contact person's name kept.
            foreach (ContactInformationWithContactPerson contactInformation in dbClient.GetAllEmailAddressesWithContactPerson())
            {
                dtoClient.EmailAdresses.Add(new DTOs.Client.ContactDetailsWithContactPerson()
                {
                    ContactInformation = ValidEmailAddress(contactInformation.ContactInformation),
                    ContactPersonName = contactInformation.ContactPersonName,
                });
            }

            // The line breaks in each extra address are replaced by ", ", so the address fits on
            // one line.
            foreach (Entities.Client.ExtraAddress extraAddress in dbClient.GetAllExtraAddress())
            {
                dtoClient.ExtraAddresses.Add(new DTOs.Client.AddressWithRoute()
                {
                    Address = Norlania.Library.DataTypes.StringTools.ReplaceNewLines(extraAddress.FormattedAddress, ", "),
                    Route = ClientLogic.GetUrlForRouteFromCurrentLocation(extraAddress.StreetName,
                        extraAddress.HouseNumber, extraAddress.City)
                });
            }

            return dtoClient;
        }

        /// <summary>
        /// Builds a subquery without running it. It selects the names of non-deleted roles that a
        /// case-client relationship links to the given client, joining roles by number through the
        /// comma table list and the equality clauses, and ordering by role number. clientIdField is
        /// spliced into the SQL as column text, so it must be an outer column reference and not a
        /// value. Read takes only the first row through AddTop1As.
        /// </summary>
        private static IDbSelectCommand SelectRoleByClientId(string clientIdField)
        {
            IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand();
            command.TableName = $"{RolesTable}, {CaseForClientTable}";
            command.AddField($"{RolesTable}{DummyRole.Name.DatabaseField}");
            command.AddOrderByField($"{RolesTable}{DummyRole.Number.DatabaseField}");
            command.Where.AddWhere($"{RolesTable}IsDeleted", false);
            command.Where.AddWhere($"{CaseForClientTable}{DummyCaseClient.Role.DatabaseField}={RolesTable}{DummyRole.Number.DatabaseField}");
            command.Where.AddWhere($"{CaseForClientTable}{DummyCaseClient.ClientId.DatabaseField}={clientIdField}");
            return command;
        }

        private static string ValidEmailAddress(string emailAddress)
        {
            if (string.IsNullOrWhiteSpace(emailAddress))
                return string.Empty;

            try
            {
                var m = new System.Net.Mail.MailAddress(emailAddress);
                return m.Address;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
