/*
 * Turns optional criteria on extra field definitions into conditions appended to a where-clause
 * command. A condition is added only when its field differs from the default that Reset sets. The
 * constructor calls Reset, so a fresh filter adds no condition and only the sort by name.
 * SetWhereClauses prefixes each column with the table name taken from the crud singleton. It casts
 * the command to a select command to add the ordering, so the command must be one or the cast
 * throws.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters {

	/// <summary>
	/// Filters extra field definitions. int.MinValue marks Order and Type as unset, so that value
	/// cannot itself be searched for.
	/// </summary>
	public class ExtraFieldFilter : DataFilter, IDataFilter {

		#region Private Attributes

		private int _order;
		private string _code;
		private string _name;
		private int _type;
		private string _availableFor;

		#endregion // Private Attributes

		#region Constructors

		public ExtraFieldFilter() : base() {
			Reset();
		}

		#endregion // Constructors

		#region Public Methods

		public override void Reset() {
			_order = int.MinValue;
			_type = int.MinValue;
			_code = null;
			_name = null;
			_availableFor = null;
		}

		public override void SetWhereClauses(IDbWhereClause selectCmd) {
			string tableName = ExtraFieldCrud.Instance.TableName;
			// tempData is only read for its column names; each one is joined to tableName to give
			// the qualified column used in the condition.
			ExtraFieldData tempData = new ExtraFieldData();

			if (_order != int.MinValue) {
				selectCmd.Where.AddWhere(tableName + tempData.Order.DatabaseField, _order);
			}

			// Code matches exactly, while Name and AvailableFor match as prefixes.
			if (!string.IsNullOrEmpty(_code)) {
				selectCmd.Where.AddWhere(tableName + tempData.Code.DatabaseField, _code);
			}

			// An empty Name is treated like null, so it adds no condition rather than a prefix
			// match on every row.
			if (!string.IsNullOrEmpty(_name)) {
				selectCmd.Where.AddWhereStartsWith(tableName + tempData.Name.DatabaseField, _name);
			}

			if (_type != int.MinValue) {
				selectCmd.Where.AddWhere(tableName + tempData.Type.DatabaseField, _type);
			}

			if (!string.IsNullOrEmpty(_availableFor)) {
				selectCmd.Where.AddWhereStartsWith(tableName + tempData.AvailableFor.DatabaseField, _availableFor);
			}

			((IDbSelectCommand)selectCmd).AddOrderByField(tableName + tempData.Name.DatabaseField);
		}

		#endregion // Public Methods

		#region Public Properties

		public int Order {
			get { return _order; }
			set { _order = value; }
		}

		public string Code {
			get { return _code; }
			set { _code = value; }
		}

		public int Type {
			get { return _type; }
			set { _type = value; }
		}

		public string Name {
			get { return _name; }
			set { _name = value; }
		}

		public string AvailableFor {
			get { return _availableFor; }
			set { _availableFor = value; }
		}

		#endregion // Public Properties

	} // ExtraFieldFilter

} // SolneTec.DatabaseLayer.DataFilters
