/*
 * Static helpers for cases: cached lookups of case categories, extra fields and tags, checks on
 * case and archive numbers, direct select and update commands over the Cases table and its client
 * links, and a conflict-of-interest check for a counterparty. The category cache is dropped by a
 * data-changed event, the extra-field cache only by Invalidate, and the tag list is loaded once.
 * GetListOfPossibleConflictedCounterParties finds clients by company or family name, keeps those
 * that are client on a non-deleted case and narrows them by birth date and social security number.
 * ConflictOfInterestMessage then picks one of three layouts by match count, and
 * CheckForConflictOfInterest adds the text as a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.BusinessLogic;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using Internationalization;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.BusinessLayer
{
    public static class CaseLogic
    {
        /// <summary>
        /// Runs once, when the class is first used, so that any change to case categories nulls the
        /// cache and the next read of CaseCategories reloads it from the database.
        /// </summary>
        static CaseLogic()
        {
            DataChangedEventListener.Instance.CaseCategoryChanged += delegate
            {
                _categoryList = null;
            };
        }

        /// <summary>
        /// Issues one UPDATE that writes companyId into the company column of every case row whose
        /// GUID is in caseIds; column names are the table name followed by a field suffix, the same
        /// way the GUID key column is built.
        /// </summary>
        public static void SetCompanyId(Guid companyId, IEnumerable<Guid> caseIds)
        {
            var tableName = CaseCrud.Instance.TableName;
            var data = new CaseData();
            using (var cmd = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                cmd.TableName = tableName;
                cmd.AddValue(tableName + data.CompanyId.DatabaseField, companyId);
                cmd.Where.AddWhere(tableName + "GUID", caseIds);
                cmd.Execute();
            }
        }
        /// <summary>
        /// One row per case–client link as read by GetCaseNamesByClientId, so the same case appears
        /// once for each linked client.
        /// </summary>
        public class CaseNameAndClientId
        {
            public Guid CaseId { get; set; }

            public Guid ClientId { get; set; }

            public string CaseNumber { get; set; }

            public string CaseName { get; set; }

            /// <summary>
            /// Example: CaseName "Smith" with CaseNumber "A17" gives "Smith (A17)"; a null, empty
            /// or whitespace number gives just "Smith".
            /// </summary>
            public string CaseNameAndNumber => string.IsNullOrWhiteSpace(this.CaseNumber) ? CaseName : $"{CaseName} ({CaseNumber})";
        }

        public static bool CategoriesExists => CaseCategories.Any();

        public static bool ExtraFieldsExist => ExtraFields.Count > 0;

        /// <summary>
        /// Loads the extra fields on first use, then matches through each field's own name-or-code
        /// comparison.
        /// </summary>
        public static bool ExtraFieldExists(string nameOrCode)
        {
            return ExtraFields.Any(field => field.NameOrCodeEquals(nameOrCode));
        }

        public static bool TagsExist => CaseTags.Count > 0;

        private static CaseCategoryList _categoryList;
        /// <summary>
        /// Read once and kept until the CaseCategoryChanged handler from the static constructor
        /// sets the backing field to null.
        /// </summary>
        public static CaseCategoryList CaseCategories
        {
            get
            {
                if (_categoryList == null)
                {
                    _categoryList = new CaseCategoryList();
                    _categoryList.ReadAll();
                }

                return _categoryList;
            }
        }

        public static ICollection<ExtraField> ExtraFields //important : We HAVE to explicitly use ICollection to avoid problems when using reflection in our scripts.
        {
            get
            {
                // Built on first read from the extra-field definitions available for the case
                // table, and kept until Invalidate clears it.
                if (_extraFields == null)
                {
                    _extraFields = new List<ExtraField>();

                    var filter = new ExtraFieldFilter { AvailableFor = CaseCrud.Instance.TableName };

                    var data = ExtraFieldCrud.Instance.ReadList(filter);
                    foreach (var fieldData in data)
                        _extraFields.Add(new ExtraField(fieldData));
                }
                return _extraFields;
            }
        }

        private static TagList _tagList;
        public static TagList CaseTags
        {
            get
            {
                // Loaded on first access; nothing in this class sets _tagList back to null.
                return _tagList ?? (_tagList = TagList.GetAvailableTagsForObject("Case"));
            }
        }

        /// <summary>
        /// Reads the matching cases in full and reports whether at least one came back.
        /// </summary>
        public static bool CaseNumberExists(string number)
        {
            var filter = new CaseFilter
            {
                Number = number
            };

            return CaseCrud.Instance.ReadList(filter).Count > 0;
        }

        /// <summary>
        /// Same pattern as CaseNumberExists, filtering on the archive number instead.
        /// </summary>
        public static bool ArchiveNumberExists(string number)
        {
            var filter = new CaseFilter {ArchiveNumber = number};

            return CaseCrud.Instance.ReadList(filter).Count > 0;
        }

        private static List<ExtraField> _extraFields;

        /// <summary>
        /// Clears only the extra-field cache; categories and tags keep their cached values.
        /// </summary>
        public static void Invalidate()
        {
            _extraFields = null;
        }

        /// <summary>
        /// Runs two queries: the first collects GUIDs of cases whose linked clients have an email
        /// contact entry containing one of the given addresses, the second loads those cases
        /// through CaseList.
        /// </summary>
        public static IEnumerable<Case> GetAllCasesByEmailAddress(IEnumerable<string> emailAddresses)
        {
            var casesIds = new List<Guid>();

            using (var cmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                cmd.Distinct = true;
                cmd.TableName = "Cases";
                cmd.AddInnerJoin("CaseForClient", "CasesGUID", "CaseForClientCaseGUID");
                cmd.AddInnerJoin("Clients", "CaseForClientClientGUID", "ClientsGUID");
                cmd.AddInnerJoin("ContactInformation", "ClientsGUID", "ContactInformationClientGUID");
                cmd.Where.AddWhere("ContactInformationType", ContactInformationTypeEnumeration.Email);
                cmd.AddField("CasesGUID");
                cmd.AddField("ContactInformationData");
                cmd.Execute();
                while (cmd.Read())
                {
                    // The query only narrows rows to email-type entries; the address match is done
                    // here row by row, so a case whose clients have several matching entries adds
                    // its GUID more than once.
                    if (cmd.GetString("ContactInformationData").ContainsOneOf(emailAddresses))
                        casesIds.Add(cmd.GetGuid("CasesGUID"));
                }
            }

            // Returning early skips the second query when no address matched.
            if (casesIds.Count == 0)
                return new List<Case>(); //empty

            var list = new CaseList();
            var casesFilter = new CaseFilter
            {
                CaseIds = casesIds
            };
            list.ReadList(casesFilter);
            return list;
        }

        /// <summary>
        /// Returns each distinct phase number found among the given cases, e.g. cases in phases 1,
        /// 1 and 3 give 1 and 3; ids with no matching row add nothing.
        /// </summary>
        public static IEnumerable<int> GetCasePhases(IEnumerable<Guid> caseIds)
        {
            var phases = new List<int>();

            using (var cmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                cmd.Distinct = true;
                cmd.TableName = "Cases";
                cmd.AddField("CasesPhase");
                cmd.Where.AddWhere("CasesGUID", caseIds);
                cmd.Execute();

                while (cmd.Read())
                    phases.Add(cmd.GetInteger("CasesPhase"));
            }

            return phases;
        }

        public static IEnumerable<Case> GetAllCasesByClientGUID(Guid clientGuid) //All cases used by a client : "is Used" in the ui.
        {
            var casesIds = new List<Guid>();

            // Selects only cases that are not deleted, are linked to the client through a
            // non-deleted link, have a phase not smaller than PhaseOpen, and have at least one
            // non-deleted escrow account, because the inner join drops cases without one.
            using (var cmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                cmd.TableName = "Cases";
                cmd.AddField("CasesGUID");
                cmd.AddGroupByFields();
                cmd.AddInnerJoin("CaseForClient", "CasesGUID", "CaseForClientCaseGUID");
                cmd.AddInnerJoin("EscrowAccount", "CasesGUID", "EscrowAccountCaseGUID");
                cmd.Where.AddWhere("CaseForClientIsDeleted", false);
                cmd.Where.AddWhere("CaseForClientClientGUID", clientGuid);
                cmd.Where.AddWhere("CasesIsDeleted", false);
                cmd.Where.AddWhere("CasesPhase", SolneTec.DatabaseLayer.Enumerations.CasePhase.PhaseOpen,
                                      DbFieldComparer.NotSmallerThan);
                cmd.Where.AddWhere("EscrowAccountIsDeleted", false);
                cmd.Execute();
                while (cmd.Read())
                    casesIds.Add(cmd.GetGuid("CasesGUID"));
            }

            if (casesIds.Count == 0)
                return new List<Case>(); //empty

            var list = new CaseList();
            var casesFilter = new CaseFilter
            {
                CaseIds = casesIds
            };
            list.ReadList(casesFilter);
            return list;
        }

        /// <summary>
        /// Result of the conflict search: the counterparty, the clients that still match, and the
        /// case labels per client used to build the messages.
        /// </summary>
        public class ConflictOfInterestData
        {
            public Client CounterParty { get; set; }
            
            public List<Client> Clients { get; set; }
            
            public IEnumerable<CaseNameAndClientId> CaseNamesByClientId { get; set; }
            
            public bool IsEmpty => Clients == null || Clients.Any() == false;

            /// <summary>
            /// Example: a client linked to "Smith (A17)" twice and "Jones" once gives "Smith (A17),
            /// Jones". CaseNamesByClientId must be set first, which
            /// GetListOfPossibleConflictedCounterParties does only when it found clients.
            /// </summary>
            public string GetCaseDetailsByClientId(Guid clientId)
            { 
                return CaseNamesByClientId.Where(c => c.ClientId == clientId).Select(c => c.CaseNameAndNumber).Distinct().JoinSkipEmpty(", ");
            }
        }

        /// <summary>
        /// Adds nothing when no client remains after filtering; otherwise adds a heading line plus
        /// the built message as a warning rather than an error.
        /// </summary>
        public static void CheckForConflictOfInterest(DataValidation validation, Client counterParty)
        {
            var possibleConflicts = GetListOfPossibleConflictedCounterParties(counterParty);
            if (possibleConflicts.IsEmpty)
                return;

            var message = I.T("LET OP MOGELIJK BELANGENVERSTRENGELING")+ Environment.NewLine + ConflictOfInterestMessage(possibleConflicts);

            validation.AddMessage(message, DataValidationEnumeration.DataWarning);
        }

        /// <summary>
        /// Picks the layout by match count: exactly 1 uses the single-client text, 2 to 5 a
        /// numbered list, 6 or more only a count with search instructions. A count of 0 is not
        /// reached from CheckForConflictOfInterest, which returns on IsEmpty first.
        /// </summary>
        private static string ConflictOfInterestMessage(ConflictOfInterestData possibleConflicts)
        {
            int count = possibleConflicts.Clients.Count();
            if (count == 1)
                return ConflictOfInterestMessageForOneMatch(possibleConflicts);
            if (count <= 5)
                return ConflictOfInterestMessageForFewMatches(possibleConflicts);
            return ConflictOfInterestMessageForManyMatches(possibleConflicts);
        }

        private static string ConflictOfInterestMessageForOneMatch(ConflictOfInterestData possibleConflicts)
        {
            // Single() requires exactly one client, which the count check in
            // ConflictOfInterestMessage ensures.
            var client = possibleConflicts.Clients.Single();
            string clientDetails = client.CompanyNamePersonNameAndAddressInOneLine;
            string caseDetails = possibleConflicts.GetCaseDetailsByClientId(client.Id);

            return I.T("De geselecteerde wederpartij {0} komt mogelijk overeen met (voormalig) cliënt {1}.", possibleConflicts.CounterParty.CompanyOrPersonFullName, clientDetails) + Environment.NewLine
                   + "Hij/zij was cliënt in dossier: " + caseDetails;
        }

        private static string ConflictOfInterestMessageForFewMatches(ConflictOfInterestData possibleConflicts)
        {
            string message = I.T("De geselecteerde wederpartij {0} komt mogelijk overeen met een van de volgende (voormalige) cliënten:", possibleConflicts.CounterParty.CompanyOrPersonFullName);
            message += Environment.NewLine;
            int counter = 1;
            foreach (var client in possibleConflicts.Clients)
            {
                string clientDetails = client.CompanyNamePersonNameAndAddressInOneLine;
                string caseDetails = possibleConflicts.GetCaseDetailsByClientId(client.Id);

                // Each client becomes a block numbered (1), (2) and so on, followed by a client
                // line and a case line.
                message += Environment.NewLine + string.Format("({0})", counter++);
                message += Environment.NewLine + "cliënt: " + clientDetails;
                message += Environment.NewLine + "dossier: " + caseDetails;
            }
            return message;
        }

        private static string ConflictOfInterestMessageForManyMatches(ConflictOfInterestData possibleConflicts)
        {
            // The search term in step 5 is the cleaned company name for a company counterparty and
            // the cleaned last name otherwise, matching the two name searches that produced the
            // list.
            string nameOrCompany = possibleConflicts.CounterParty.IsCompany ? ClientLogic.CleanName(possibleConflicts.CounterParty.CompanyName) : ClientLogic.CleanName(possibleConflicts.CounterParty.LastName);
            return
                I.T("Er zijn {0} (voormalig) cliënten die mogelijk overeenkomen met deze wederpartij {1}.", possibleConflicts.Clients.Count(), possibleConflicts.CounterParty.CompanyOrPersonFullName) + Environment.NewLine
                + I.T("Dit zijn er te veel om op dit scherm te tonen. Volg de volgende instructies om een lijst van (voormalig) cliënten te krijgen met dezelfde achternaam of bedrijfsnaam als deze (nieuwe) wederpartij.") + Environment.NewLine
                + I.T("(1) Ga naar tabblad Relaties") + Environment.NewLine
                + I.T("(2) Zet dataselectie Rol op 'cliënt'") + Environment.NewLine
                + I.T("(3) Zet dataselectie Fase op '(alle)'") + Environment.NewLine
                + I.T("(4) Zet alle andere dataselecties ook op '(alle)'") + Environment.NewLine
                + I.T("(5) Type bij Zoeken de achternaam of bedrijfsnaam '{0}'", nameOrCompany) + Environment.NewLine;
        }

        /// <summary>
        /// Both name searches feed one list, so a client can appear twice; when neither finds
        /// anything, the result returns with CaseNamesByClientId still null.
        /// </summary>
        public static ConflictOfInterestData GetListOfPossibleConflictedCounterParties(Client counterParty)
        {
            var result = new ConflictOfInterestData { CounterParty = counterParty, Clients = new List<Client>() };
            result.Clients.AddRange(ClientLogic.FindRelationsByCompanyName(counterParty.CompanyName, 0));
            result.Clients.AddRange(ClientLogic.FindRelationsByFamilyName(counterParty.LastName, 0));
            if (result.IsEmpty)
                return result;

            var clientIds = result.Clients.Select(client => client.Id).Distinct();
            // Loads one label per row where any of these clients holds the client role on a
            // non-deleted case.
            result.CaseNamesByClientId = GetCaseNamesByClientId(clientIds);

            // Only clients that appear in those case rows are kept, so relations that were never
            // client on a case drop out.
            clientIds = result.CaseNamesByClientId.Select(c => c.ClientId).Distinct();

            // Deduplicates by Id through ClientEqualityComparer, removing clients found by both
            // the company and the family name search.
            result.Clients = result.Clients.Where(client => clientIds.Contains(client.Id)).Distinct(new ClientEqualityComparer()).ToList();

            //filter result further using birth date and social security number
            if (DateTools.ValidDate(counterParty.BirthDate))
                result.Clients.RemoveAll(client => DateTools.ValidDate(client.BirthDate) && client.BirthDate != counterParty.BirthDate);

            // As with the birth-date rule above, a client is removed only when both sides have a
            // value and the values differ. Numbers are compared after stripping non-alphanumeric
            // characters, so "123.45.678" and "12345678" match, and clients without a number stay
            // in the list.
            if (!string.IsNullOrWhiteSpace(counterParty.SocialSecurityNumber))
                result.Clients.RemoveAll(client => !string.IsNullOrWhiteSpace(client.SocialSecurityNumber)
                    && StringTools.StripAllNonAlphanumericChars(client.SocialSecurityNumber) != StringTools.StripAllNonAlphanumericChars(counterParty.SocialSecurityNumber));

            return result;
        }

        /// <summary>
        /// Produces one entry per case–client row, so a case with two matching clients yields two
        /// entries with the same CaseId.
        /// </summary>
        public static IEnumerable<CaseNameAndClientId> GetCaseNamesByClientId(IEnumerable<Guid> clientIds)
        {
            var result = new List<CaseNameAndClientId>();

            using (var cmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                cmd.TableName = "Cases";
                cmd.AddInnerJoin("CaseForClient", "CasesGUID", "CaseForClientCaseGUID");
                cmd.AddField("CasesGUID");
                cmd.AddField("CasesNumber");
                cmd.AddField("CasesName");
                cmd.AddField("CaseForClientClientGUID");
                cmd.Where.AddWhere("CaseForClientRole", Role.RoleNumberClient);
                cmd.Where.AddWhere("CaseForClientClientGUID", clientIds);
                cmd.Where.AddWhere("CasesIsDeleted", false);
                cmd.Execute();
                while (cmd.Read())
                {
                    var caseInfo = new CaseNameAndClientId
                    {
                        CaseId = cmd.GetGuid("CasesGUID"),
                        CaseNumber = cmd.GetString("CasesNumber"),
                        CaseName = cmd.GetString("CasesName"),
                        ClientId = cmd.GetGuid("CaseForClientClientGUID")
                    };
                    result.Add(caseInfo);
                }
            }

            return result;
        }



    }
} //namespace
