/*
 * Limits extra-address rows to a single client when ClientId is set. An empty Guid, which Reset
 * sets, leaves the query unfiltered.
 */
using System;

using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;


namespace SolneTec.DatabaseLayer.DataFilters {

	class ExtraAddressFilter : DataFilter, IDataFilter {

		#region Private Attributes

		private Guid _clientId;

		#endregion // Private Attributes

		#region Constructors

		public ExtraAddressFilter() : base() {
			Reset();
		}

		#endregion // Constructors

		#region Public Methods

		public override void Reset() {
			_clientId = Guid.Empty;
		}

		public override void SetWhereClauses(IDbWhereClause selectCmd) {
			ExtraAddressData tempData = new ExtraAddressData();
			String tableName = ExtraAddressCrud.Instance.TableName;

			// The column name is the table name plus the field's DatabaseField, read from a
			// throwaway data instance.
			if(_clientId != Guid.Empty) {
				selectCmd.Where.AddWhere(tableName + tempData.ClientId.DatabaseField, _clientId);
			}
		}
		#endregion // Public Methods

		#region Public Properties

		public Guid ClientId {
			get { return _clientId; }
			set { _clientId = value; }
		}

		#endregion // Public Properties

	} // ExtraAddressFilter

} // SolneTec.DatabaseLayer.DataFilters
