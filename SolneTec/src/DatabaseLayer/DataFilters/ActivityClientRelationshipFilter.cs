/*
 * Builds the WHERE conditions for reading rows that link activities to clients, adding one
 * condition for each criterion that differs from its unset value. Reset clears the activity ID on
 * top of the criteria the base class holds, and the constructor calls it so a new filter starts
 * with no criteria. SetWhereClauses builds each column name by putting the table name in front of
 * the field's column. It reaches related tables (concept invoice links, activities, cases) through
 * IN subqueries on the activity ID column.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Condition = Norlania.DataAccess.DataCommands.WhereClause.Condition;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
	internal class ActivityClientRelationshipFilter: ActivityOrDisbursementClientRelationshipFilter
	{
		#region Declarations

		private Guid _activityId;

		#endregion //Declarations

		#region Constructor

		public ActivityClientRelationshipFilter()
		{
			Reset();
		}

		#endregion //Constructor

		public override void Reset()
		{
			base.Reset();
			_activityId = Guid.Empty;
		}

		/// <summary>
		/// Guid.Empty, Trivalent.Unknown and a DateTime with zero ticks all mean a criterion is
		/// unset, so a fresh filter adds no condition at all.
		/// </summary>
		public override void SetWhereClauses(IDbWhereClause selectCmd)
		{
			string tableName = ActivityClientRelationshipCrud.Instance.TableName;
			ActivityClientRelationship data = new ActivityClientRelationship();
			string clientIdField = tableName + data.ClientId.DatabaseField;
			string activityIdField = tableName + data.ActivityId.DatabaseField;
			string isBilledField = tableName + data.IsBilled.DatabaseField;
			if(_clientId != Guid.Empty)
			{
				selectCmd.Where.AddWhere(clientIdField, _clientId);
			}
			if(_activityId != Guid.Empty)
			{
				selectCmd.Where.AddWhere(activityIdField, _activityId);
			}
			if(_isBilled != Trivalent.Unknown)
			{
				selectCmd.Where.AddWhere(isBilledField, _isBilled.ToBool());
				// When billing state is filtered, only links with a percentage above zero are
				// kept, so a link at 0 percent matches neither the billed nor the unbilled filter.
				selectCmd.Where.AddWhere(tableName + data.Percentage.DatabaseField, 0m, DbFieldComparer.GreaterThan);
			}
			if(_conceptInvoiceId != Guid.Empty)
			{
				ConceptActivityRelationship data2 = new ConceptActivityRelationship();
				string concCrossTableName = ConceptActivityCrud.Instance.TableName;
				selectCmd.Where.AddWhereIn(activityIdField, concCrossTableName,
				                           concCrossTableName + data2.ActivityId.DatabaseField, new Condition
					                           {
						                           FieldName = concCrossTableName + data2.InvoiceId.DatabaseField,
						                           Value = _conceptInvoiceId
					                           });
			}

			// default(DateTime) has zero ticks, so an unset end date skips this; otherwise
			// activities dated on or before the end date match, since NotGreaterThan includes
			// equality.
			if(_endDate.Ticks > 0)
			{
				ActivityData data2 = new ActivityData();
				string activityTableName = ActivityCrud.Instance.TableName;
				selectCmd.Where.AddWhereIn(activityIdField, activityTableName, activityTableName + "GUID",
				                           new Condition
				                           {
					                           FieldName = activityTableName + data2.Date.DatabaseField,
					                           Value = _endDate,
					                           Comparison = DbFieldComparer.NotGreaterThan
				                           });
			}
			if(_caseId != Guid.Empty)
			{
				ActivityData data2 = new ActivityData();
				string activityTableName = ActivityCrud.Instance.TableName;
				selectCmd.Where.AddWhereIn(activityIdField, activityTableName, activityTableName + "GUID", new Condition
				{
					FieldName = activityTableName + data2.CaseId.DatabaseField,
					Value = _caseId
				});
			}

			if(_companyId != Guid.Empty)
			{
				// Company goes through two nested subqueries: activity IDs whose case is a case
				// row with the given company. The condition is raw SQL text, so the GUID is turned
				// into SQL text by ConvertToSqlValue first.
				string where = activityIdField + " IN (SELECT ActivitiesGUID" + @"
                         FROM Activities
                        WHERE ActivitiesCaseGUID
                              IN (SELECT CasesGUID FROM Cases" + @"
                                   WHERE CasesCompanyGUID=" + DataCommandFactory.Instance.ConvertToSqlValue(_companyId, true) + "))";
				selectCmd.Where.AddWhere(where);
			}
			if(_employeeId != Guid.Empty)
			{
				// Same chain of subqueries as the company filter, but matching the case's default
				// lawyer instead of its company.
				string where = activityIdField + " IN (SELECT ActivitiesGUID" + @"
                         FROM Activities
                        WHERE ActivitiesCaseGUID
                              IN (SELECT CasesGUID FROM Cases" + @"
                                   WHERE CasesDefaultLawyerGUID=" + DataCommandFactory.Instance.ConvertToSqlValue(_employeeId, true) + "))";
				selectCmd.Where.AddWhere(where);
			}
		}

		public Guid ActivityId
		{
			get { return _activityId; }
			set { _activityId = value; }
		}
	}
}
