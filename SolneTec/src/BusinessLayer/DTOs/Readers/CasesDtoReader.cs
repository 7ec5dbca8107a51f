/*
 * Reads case data for display: Read returns a flat list of cases joined to their default lawyer,
 * and ReadCaseDetails loads one case with its clients for a details view. Read composes each
 * column name from the table name plus a field, and it filters out deleted cases and lawyers
 * before the caller's filter adds its own conditions. ReadCaseDetails goes through
 * CaseWithClientReader instead of a hand-built command.
 */
using System.Collections.Generic;
using System.Linq;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.BusinessLayer.DTOs.Case;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataQueryReaders;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.DTOs.Readers
{
    public static class CasesDtoReader
    {
        private static readonly string CaseTable = CaseCrud.Instance.TableName;
        private static readonly string LawyerTable = EmployeeCrud.Instance.TableName;
        /// <summary>
        /// Only its field descriptors are read, to get column names.
        /// </summary>
        private static readonly CaseData DummyCase = new CaseData();

        public static ICollection<CaseDTO> Read(IDataFilter filter)
        {
            var result = new List<CaseDTO>();
            using (var command = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                command.TableName = string.Concat(
                    CaseTable,
                    ", ",
                    LawyerTable);
                command.AddField(CaseTable + "GUID");
                command.AddField(CaseTable + DummyCase.Name.DatabaseField);
                command.AddField(CaseTable + DummyCase.Number.DatabaseField);
                // Cases join on their default lawyer, so a case whose default lawyer is missing or
                // deleted is left out of the result.
                command.Where.AddWhere(CaseTable + "DefaultLawyerGUID" + "=" + LawyerTable + "GUID");
                command.Where.AddWhere("CasesIsDeleted", false);
                command.Where.AddWhere("LawyersIsDeleted", false);
                // A null filter leaves only the base conditions.
                filter?.SetWhereClauses(command);
                command.Execute();
                while (command.Read())
                {
                    var caseId = command.GetGuid(CaseTable + "GUID");
                    var caseName = command.GetString(CaseTable + DummyCase.Name.DatabaseField);
                    var caseNumber = command.GetString(CaseTable + DummyCase.Number.DatabaseField);
                    var dto = new CaseDTO
                    {
                        Id = caseId,
                        Name = caseName,
                        Number = caseNumber
                    };
                    result.Add(dto);
                }
            }

            return result;
        }

	    public static CaseDetailsDTO ReadCaseDetails(System.Guid id)
	    {
	        // Only the first match for the id is used; no match gives null to the caller.
	        var matchingCase = CaseWithClientReader
	            .ReadQuery(new CaseFilter {CaseId = id})
	            .FirstOrDefault();
	        if (matchingCase != null)
	        {
	            // Case fields are copied one to one, and each party relationship becomes a
	            // CaseClientDTO with the client's company or person name and the relationship's
	            // role name, collected with ToList.
	            return new CaseDetailsDTO
	            {
					Number = matchingCase.Number,
					ArchiveNumber = matchingCase.ArchiveNumber,
                    Id = matchingCase.Id,
	                Memo = matchingCase.Memo,
	                Name = matchingCase.Name,
	                ProcedureNumber = matchingCase.ProcedureNumber,
	                ProsecutionNumber = matchingCase.ProsecutionNumber,
	                Clients = matchingCase.GetAllPartyRelationships()
	                    .Select(clientRelationship => new CaseClientDTO
	                    {
	                        Id = clientRelationship.Client.Id,
	                        Name = clientRelationship.Client.CompanyOrPersonFullName,
	                        Role = clientRelationship.Relationship.Role.Name
	                    })
	                    .ToList()
	            };
	        }

	        return null;
	    }
	}
}
