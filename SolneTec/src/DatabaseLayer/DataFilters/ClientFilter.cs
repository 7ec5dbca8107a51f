/*
 * Builds the WHERE conditions for selecting clients from a set of optional criteria, each skipped
 * while it holds the value Reset gives it. Simple criteria compare or search columns of the
 * clients table, while case, role and tag criteria use IN subqueries on the client GUID against
 * linking tables. Criteria on a client's cases (employee, company, phase, not archived) are
 * applied either through inner joins on the command itself or through a separate select of client
 * IDs, depending on the command's type. Both table names are read once in the constructor.
 */
using System;
using System.Collections.Generic;
using Norlania.Library.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Condition = Norlania.DataAccess.DataCommands.WhereClause.Condition;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataFilters
{
	public class ClientFilter: DataFilter, IDataFilterWithTagId
	{
		private readonly string _tableName;
		private readonly string _caseClientTableName;

		public ClientFilter()
		{
			_tableName = ClientCrud.Instance.TableName;
			_caseClientTableName = CaseClientRelationshipCrud.Instance.TableName;
			Reset();
		}

		/// <summary>
		/// These are the unset values SetWhereClauses checks for: null strings, Guid.Empty, false,
		/// -1 for the role, and the Undefined members of the enumerations.
		/// </summary>
		public override void Reset()
		{
			PostalCode = null;
			City = null;
			ClientId = Guid.Empty;
			ClientIds = null;
			NonDutch = false;
			EmployeeId = Guid.Empty;
			CompanyId = Guid.Empty;
			CaseId = Guid.Empty;
			CasePhase = CasePhase.Undefined;
			RoleNumber = -1;
			CategoryId = Guid.Empty;
			TagId = Guid.Empty;
			BillingEmailAddress = null;
			Number = null;
			TypeOrganization = TypeOrganization.Undefined;
			BillingMethod = BillingMethod.Undefined;
			CaseIsNotArchived = false;
		}

		public override void SetWhereClauses(IDbWhereClause selectCmd)
		{
			ClientData data = new ClientData();
			
			// A single ClientId takes precedence: ClientIds is only consulted when ClientId is
			// empty.
			if(ClientId != Guid.Empty)
			{
				selectCmd.Where.AddWhere(_tableName+"GUID", ClientId);
			}
			else if(ClientIds!=null)
			{
				selectCmd.Where.AddWhere(_tableName+"GUID", ClientIds);
			}

			// Excludes both Dutch and Unknown, so clients with no language recorded are also
			// left out.
			if(NonDutch)
			{
				string field = _tableName + data.Language.DatabaseField + "<>" + DataCommandFactory.Instance.ConvertToSqlValue(Language.Dutch, true);
				field += " AND " +
				         _tableName + data.Language.DatabaseField + "<>" + DataCommandFactory.Instance.ConvertToSqlValue(Language.Unknown, true);
				selectCmd.Where.AddWhere(field);
			}
			// Postal code and city are substring matches and are ignored when null, empty or
			// whitespace only.
			if(!string.IsNullOrWhiteSpace(PostalCode))
			{
				selectCmd.Where.AddWhereContains(_tableName+data.PostalCode.DatabaseField, PostalCode);
			}

			if(!string.IsNullOrWhiteSpace(City))
			{
				selectCmd.Where.AddWhereContains(_tableName+data.City.DatabaseField, City);
			}

			if(!GuidTools.IsNullOrEmpty(CategoryId))
			{
				selectCmd.Where.AddWhere(ClientCrud.Instance.TableName + data.CategoryId.DatabaseField, CategoryId);
			}
			if(CaseId != Guid.Empty)
			{
				selectCmd.Where.AddWhereIn("ClientsGUID", "CaseForClient",
				                           "CaseForClientClientGUID", new Condition
					                           {
						                           FieldName = "CaseForClientCaseGUID",
						                           Value = CaseId
					                           });
			}
			// RoleNumber -1 means unset; any value of 0 or higher keeps clients that hold that
			// role in at least one case link.
			if(RoleNumber >= 0)
			{
				CaseClientRelationship data2 = new CaseClientRelationship();
				selectCmd.Where.AddWhereIn(_tableName + "GUID", _caseClientTableName,
				                           _caseClientTableName + data2.ClientId.DatabaseField, new Condition
					                           {
						                           FieldName = _caseClientTableName+data2.Role.DatabaseField,
						                           Value = RoleNumber
					                           });
			}

			// Any of these criteria means filtering on the client's cases, so the case table has
			// to be reached from the client.
			if(EmployeeId != Guid.Empty || CompanyId != Guid.Empty || CaseIsNotArchived || CasePhase != CasePhase.Undefined)
			{
				string caseTable = CaseCrud.Instance.TableName;
				CaseClientRelationship data2 = new CaseClientRelationship();
				CaseData data3 = new CaseData();
				IDbSelectCommand selectCmd2;
				IDbSelectCommand selectCmdExec = null;
				// For a full select command, cases are joined in directly and Distinct is switched
				// on so a client linked to several matching cases comes back once; the case
				// conditions below then go on that same command.
				if(selectCmd is IDbSelectCommand)
				{
					((IDbSelectCommand)selectCmd).Distinct = true;
					((IDbSelectCommand)selectCmd).AddInnerJoin("CaseForClient", "CaseForClientClientGUID", "ClientsGUID");
					((IDbSelectCommand)selectCmd).AddInnerJoin("Cases", "CasesGUID", "CaseForClientCaseGUID");
					selectCmd2 = (IDbSelectCommand)selectCmd;
				}
				else
				{
					// Otherwise a separate select of client IDs from the case-link table joined to
					// cases is built; it collects the case conditions and is then used as an IN
					// subquery on the client GUID.
					selectCmdExec = DataCommandFactory.Instance.GetSelectDataCommand();
					selectCmd2 = selectCmdExec;
					selectCmd2.TableName = _caseClientTableName + " INNER JOIN " +
					                       caseTable + " ON " +
					                       _caseClientTableName + data2.CaseId.DatabaseField + "=" + caseTable + "GUID";
					selectCmdExec.AddField(_caseClientTableName+data2.ClientId.DatabaseField);
				}

				if(EmployeeId != Guid.Empty)
				{
					selectCmd2.Where.AddWhere(caseTable + data3.EmployeeId.DatabaseField, EmployeeId);
				}
				if(CompanyId != Guid.Empty)
				{
					selectCmd2.Where.AddWhere(caseTable + data3.CompanyId.DatabaseField, CompanyId);
				}

				if((int)CasePhase >= 0)
				{
					selectCmd2.Where.AddWhere(caseTable + data3.Phase.DatabaseField, CasePhase);
				}

				// Archived cases are excluded for the CaseIsNotArchived flag and for the
				// NotArchived and NotClosedOrArchived phases; NotClosedOrArchived also excludes
				// closed cases in the next step.
				if(CaseIsNotArchived || CasePhase == CasePhase.NotClosedOrArchived || CasePhase == CasePhase.NotArchived)
				{
					selectCmd2.Where.AddWhere(caseTable + data3.Phase.DatabaseField, CasePhase.PhaseArchive, DbFieldComparer.NotEqualTo);
				}
				if(CasePhase == CasePhase.NotClosedOrArchived)
				{
					selectCmd2.Where.AddWhere(caseTable + data3.Phase.DatabaseField, CasePhase.PhaseClosed, DbFieldComparer.NotEqualTo);
				}

				// Only set in the separate-select branch; in the join branch the conditions
				// already sit on selectCmd.
				if(selectCmdExec != null)
				{
					selectCmd.Where.AddWhereIn(_tableName + "GUID", selectCmdExec);
				}
			}
			if(!GuidTools.IsNullOrEmpty(TagId))
			{
				string crossTable = ClientTagCrud.Instance.TableName;
				ClientTagData data2 = new ClientTagData();
				selectCmd.Where.AddWhereIn(_tableName + "GUID", crossTable,
										   crossTable + data2.ClientId.DatabaseField, new Condition
											   {
												   FieldName = crossTable + data2.TagId.DatabaseField,
												   Value = TagId
											   });
			}
			// Billing e-mail and number are substring matches; unlike postal code and city, a
			// whitespace-only value still filters.
			if(!string.IsNullOrEmpty(BillingEmailAddress))
			{
				selectCmd.Where.AddWhereContains(_tableName+data.BillingEmailAddress.DatabaseField, BillingEmailAddress);
			}

			if(!string.IsNullOrEmpty(Number))
			{
				selectCmd.Where.AddWhereContains(_tableName+data.Number.DatabaseField, Number);
			}

			// Company clients are those with a non-empty company name and private clients those
			// without one; Undefined adds no condition.
			if(TypeOrganization == TypeOrganization.Company)
			{
				selectCmd.Where.AddWhereIsNotNullOrStringEmpty(_tableName + data.CompanyName.DatabaseField);
			}
			else if(TypeOrganization == TypeOrganization.Private)
			{
				selectCmd.Where.AddWhereIsNullOrStringEmpty(_tableName + data.CompanyName.DatabaseField);
			}

			// The billing method writes its own conditions into the where clause.
			if(BillingMethod != null)
			{
				BillingMethod.SetWhereConditions(selectCmd.Where);
			}
		}

		public TypeOrganization TypeOrganization { get; set; }
		public bool CaseIsNotArchived { get; set; }

		public string PostalCode { get; set; }
		public string City { get; set; }
		public Guid ClientId { get; set; }
		public IEnumerable<Guid> ClientIds { get; set; }
		public bool NonDutch { get; set; }
		public Guid EmployeeId { get; set; }
		public Guid CompanyId { get; set; }
		public Guid CaseId { get; set; }
		public CasePhase CasePhase { get; set; }
		public int RoleNumber { get; set; }
		public Guid CategoryId { get; set; }
		public Guid TagId { get; set; }
		public string BillingEmailAddress { get; set; }
		public string Number { get; set; }
		public BillingMethod BillingMethod { get; set; }
	}
}
