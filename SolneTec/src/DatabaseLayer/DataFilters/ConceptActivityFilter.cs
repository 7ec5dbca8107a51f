/*
 * Builds the WHERE conditions for rows linking concept invoices to activities, filtering on
 * invoice ID, activity ID or both. Guid.Empty means unset for either; Reset restores that and the
 * constructor calls it, so a new filter adds no conditions.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
	public class ConceptActivityFilter: DataFilter
	{
		private Guid _invoice = Guid.Empty;
		private Guid _activity = Guid.Empty;

		#region Constructor

		public ConceptActivityFilter()
		{
			Reset();
		}

		#endregion //Constructor

		public override void Reset()
		{
			_invoice = Guid.Empty;
			_activity = Guid.Empty;
		}

        /// <summary>
        /// Column names are the table name with the field's column appended.
        /// </summary>
        public override void SetWhereClauses(IDbWhereClause selectCmd)
		{
			ConceptActivityRelationship data = new ConceptActivityRelationship();
			string tableName = ConceptActivityCrud.Instance.TableName;

			if(_invoice!=Guid.Empty)
			{
				selectCmd.Where.AddWhere(tableName + data.InvoiceId.DatabaseField, _invoice);
			}
			if(_activity != Guid.Empty)
			{
				selectCmd.Where.AddWhere(tableName + data.ActivityId.DatabaseField, _activity);
			}
		}

		public Guid InvoiceId
		{
			get { return _invoice; }
			set { _invoice = value; }
		}

		public Guid ActivityId
		{
			get { return _activity; }
			set { _activity = value; }
		}
	}
}
