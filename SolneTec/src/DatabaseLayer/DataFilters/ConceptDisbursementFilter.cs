/*
 * Builds the WHERE conditions for rows linking concept invoices to disbursements, filtering on
 * invoice ID, disbursement ID or both. Guid.Empty means unset for either; Reset restores that and
 * the constructor calls it, so a new filter adds no conditions.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataFilters
{
	public class ConceptDisbursementFilter: DataFilter
	{
		#region Declarations

		private Guid _invoice = Guid.Empty;
		private Guid _disbursement = Guid.Empty;

		#endregion //Declarations

		#region Constructor

		public ConceptDisbursementFilter()
		{
			Reset();
		}

		#endregion //Constructor

		public override void Reset()
		{
			_invoice = Guid.Empty;
			_disbursement = Guid.Empty;
		}

		/// <summary>
		/// Each set ID adds an equality on its column, named as the table name followed by the
		/// field's column.
		/// </summary>
		public override void SetWhereClauses(IDbWhereClause selectCmd)
		{
			ConceptDisbursementRelationship data = new ConceptDisbursementRelationship();
			string tableName = ConceptDisbursementCrud.Instance.TableName;
			if(_invoice != Guid.Empty)
			{
				selectCmd.Where.AddWhere(tableName+data.InvoiceId.DatabaseField, _invoice);
			}
			if(_disbursement != Guid.Empty)
			{
				selectCmd.Where.AddWhere(tableName+data.DisbursementId.DatabaseField, _disbursement);
			}
		}

		public Guid InvoiceId
		{
			get { return _invoice; }
			set { _invoice = value; }
		}

		public Guid DisbursementId
		{
			get { return _disbursement; }
			set { _disbursement = value; }
		}
	}
}
