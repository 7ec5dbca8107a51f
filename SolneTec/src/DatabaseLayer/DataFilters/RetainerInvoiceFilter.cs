/*
 * Selects rows of the retainer-invoice relationship table by invoice, by retainer, or by both. In
 * SetWhereClauses each id that is not Guid.Empty adds one condition. With both ids empty, as after
 * Reset, no condition is added.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using System;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    /// <summary>
    /// Summary description for RetainerInvoiceFilter.
    /// </summary>
    public class RetainerInvoiceFilter : DataFilter, IDataFilter
    {
		#region Private fields

		/// <summary>
		/// Initialised empty here and again by Reset, which the constructor calls.
		/// </summary>
		private Guid _invoice = Guid.Empty;
		private Guid _retainer = Guid.Empty;

		#endregion

		#region Public properties

		public Guid InvoiceId
		{
			get { return _invoice; }
			set { _invoice = value; }
		}

		public Guid RetainerId
		{
			get { return _retainer; }
			set { _retainer = value; }
		}

		#endregion

		#region Constructor

		public RetainerInvoiceFilter() : base()
        {
            this.Reset();
        }

        #endregion

        #region Public methods

		public override void Reset()
		{
			_invoice = Guid.Empty;
			_retainer = Guid.Empty;
        }

		public override void SetWhereClauses(IDbWhereClause selectCmd)
		{
			// The relationship instance only supplies the InvoiceId and RetainerId column names,
			// which are prefixed with the relationship table name.
			var dummyData = new RetainerInvoiceRelationship();

			var tableName = RetainerInvoiceRelationshipCrud.Instance.TableName;

			// Invoice.
			if (_invoice != Guid.Empty)
			{
				selectCmd.Where.AddWhere(tableName + dummyData.InvoiceId.DatabaseField, _invoice);
            }

			// Retainer.
			if (_retainer != Guid.Empty)
			{
				selectCmd.Where.AddWhere(tableName + dummyData.RetainerId.DatabaseField, _retainer);
			}
		}

		#endregion
	}
}
