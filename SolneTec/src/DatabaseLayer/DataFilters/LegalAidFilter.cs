/*
 * Builds where-clause conditions for legal aid applications from four optional criteria held in
 * auto-properties. It skips any criterion equal to its reset default: a null or empty Number,
 * Guid.Empty ids, or an Undefined decision. The constructor calls Reset, so a new filter starts
 * with nothing set. SetWhereClauses casts the command to a select command to add the ordering, so
 * it must be one.
 */
using System;

using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataFilters {

	/// <summary>
	/// Filters legal aid applications by number prefix, case, client and decision, sorted by
	/// application date.
	/// </summary>
	public class LegalAidFilter : DataFilter, IDataFilter {

		#region Constructors

		public LegalAidFilter() : base() {
			Reset();
		}

		#endregion // Constructors

		#region Public Methods

		public override void Reset() {
			Number = null;
			CaseId = Guid.Empty;
			ClientId = Guid.Empty;
			Decision = LegalAidDecision.Undefined;
		}

		// Override Method

		public override void SetWhereClauses(IDbWhereClause selectCmd) {
			String tableName = LegalAidCrud.Instance.TableName;
			LegalAidData tempData = new LegalAidData();

			// Number is a prefix match, so "12" keeps applications numbered "12" and "123".
			if(!String.IsNullOrEmpty(Number)) {
				selectCmd.Where.AddWhereStartsWith(tableName + tempData.Number.DatabaseField, Number);
			}

			if(CaseId != Guid.Empty) {
				selectCmd.Where.AddWhere(tableName + tempData.CaseId.DatabaseField, CaseId);
			}
			if(ClientId != Guid.Empty) {
				selectCmd.Where.AddWhere(tableName + tempData.ClientId.DatabaseField, ClientId);
			}
			// Undefined means no decision condition, so it cannot be used to find rows whose
			// decision is Undefined.
			if(Decision != LegalAidDecision.Undefined) {
				selectCmd.Where.AddWhere(tableName + tempData.Decision.DatabaseField, Decision);
			}

			((IDbSelectCommand)selectCmd).AddOrderByField(tableName + tempData.ApplicationDate.DatabaseField);
		}  // SetWhereClauses

		#endregion // Public Methods

		#region Public Propeties

		public String Number {get; set;}
		public Guid CaseId {get; set;}
		public Guid ClientId {get; set;}
		public LegalAidDecision Decision {get; set;}

		#endregion // Public Propeties
	} // LegalAidFilter

} // SolneTec.DatabaseLayer.DataFilters
