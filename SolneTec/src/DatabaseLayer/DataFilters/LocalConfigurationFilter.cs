/*
 * Limits local configuration rows to one user name when a name is set.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters {
	class LocalConfigurationFilter : DataFilter, IDataFilter {

		#region Private Attributes
		private String _userName;
		#endregion // Private Attributes

		#region Constructors

		public LocalConfigurationFilter() {
			Reset();
		}

		#endregion // Constructors

		#region Public Methods

		public override void Reset() {
			_userName = null;
		}

		public override void SetWhereClauses(IDbWhereClause selectCmd) {
			ConfigurationData tempData = new ConfigurationData();
			String tableName = LocalConfigurationCrud.Instance.TableName;
			// Only null skips the condition. An empty string is still added as an equality filter.
			// The table name comes from LocalConfigurationCrud, and the column comes from
			// ConfigurationData.
			if(_userName != null) {
				selectCmd.Where.AddWhere(tableName + tempData.UserName.DatabaseField, _userName);
			}
		}
		#endregion // Public Methods

		#region Public Properties

		public String UserName {
			get { return _userName; }
			set { _userName = value; }
		}

		#endregion // Public Properties
	}
}
