/*
 * Filters disbursement-tag link rows by tag id, by disbursement id, or by both. The constructor
 * calls Reset, so both ids start as Guid.Empty and add nothing. Each non-empty id adds an equality
 * condition on its column, prefixed with the table name.
 */
using System;

using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters {

	public class DisbursementTagFilter : DataFilter, IDataFilter {

		#region Private Attributes

		private Guid _tagId;
		private Guid _disbursementId;

		#endregion // Private Attributes

		#region Constructors

		public DisbursementTagFilter() : base() {
			Reset();
		}

		#endregion // Constructors

		#region Public Methods

		public override void Reset() {
			_tagId = Guid.Empty;
			_disbursementId = Guid.Empty;
		}

		// Overridden Method

		public override void SetWhereClauses(IDbWhereClause selectCmd) {
			DisbursementTagData tempData = new DisbursementTagData();
			String tableName = DisbursementTagCrud.Instance.TableName;

			// Both conditions go on the same Where clause, so setting both ids narrows the result
			// to links that match both.
			if(_tagId != Guid.Empty) {
				selectCmd.Where.AddWhere(tableName + tempData.TagId.DatabaseField, _tagId);
			}

			if(_disbursementId != Guid.Empty) {
				selectCmd.Where.AddWhere(tableName + tempData.DisbursementId.DatabaseField, _disbursementId);
			}
		}

		#endregion // Public Methods

		#region Public Properties

		public Guid TagId {
			get { return _tagId; }
			set { _tagId = value; }
		}

		public Guid DisbursementId {
			get { return _disbursementId; }
			set { _disbursementId = value; }
		}

		#endregion // Public Properties
	} // DisbursementTagFilter

} // SolneTec.DatabaseLayer.DataFilters
