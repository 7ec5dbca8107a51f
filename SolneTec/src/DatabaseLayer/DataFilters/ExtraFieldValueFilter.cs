/*
 * Filters extra-field values by field id, by entity id and by a value prefix. Reset clears all
 * three, and each one is applied only when set.
 */
using System;

using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;


namespace SolneTec.DatabaseLayer.DataFilters {

	public class ExtraFieldValueFilter : DataFilter, IDataFilter {

		#region Private Attributes

		private Guid _fieldGUID;
		private Guid _entityGUID;
		private String _value;
		#endregion // Private Attributes

		#region Constructors

		public ExtraFieldValueFilter() : base() {
			Reset();
		}

		#endregion // Constructors

		#region Public Methods

		public override void Reset() {
			_fieldGUID = Guid.Empty;
			_entityGUID = Guid.Empty;
			_value = null;
		}

		// Overridden Method

		public override void SetWhereClauses(IDbWhereClause selectCmd) {
			String tableName = ExtraFieldValueCrud.Instance.TableName;
			ExtraFieldValueData tempData = new ExtraFieldValueData();
			// The id conditions are equality matches. When both ids are set they go onto the same
			// Where clause, which narrows the result to rows matching both.
			if(_fieldGUID != Guid.Empty) {
				selectCmd.Where.AddWhere(tableName + tempData.FieldGUID.DatabaseField, _fieldGUID);
			}
			if (_entityGUID != Guid.Empty) {
				selectCmd.Where.AddWhere(tableName + tempData.EntityGUID.DatabaseField, _entityGUID);
			}
			// The value is matched with AddWhereStartsWith, not equality. A null or empty value is
			// skipped, so an empty string cannot be used to search for blank values.
			if (!string.IsNullOrEmpty (_value)) {
				selectCmd.Where.AddWhereStartsWith(tableName + tempData.Value.DatabaseField, _value);
			}
		}

		#endregion // Public Methods

		#region Public Properties

		public Guid FieldGUID {
			get { return _fieldGUID; }
			set { _fieldGUID = value; }
		}

		public Guid EntityGUID {
			get { return _entityGUID; }
			set { _entityGUID = value; }
		}


		public String Value {
			get { return _value; }
			set { _value = value; }
		}

		#endregion // Public Properties

	} // ExtraFieldValueFilter

} // SolneTec.DatabaseLayer.DataFilters
