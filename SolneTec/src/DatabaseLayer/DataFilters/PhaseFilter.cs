/*
 * Appends phase conditions to a where-clause command, then orders by name. The number is added
 * only when set and the name only when non-empty. The constructor calls Reset, so nothing is set
 * at first.
 */
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters {

	/// <summary>
	/// Filters phases by number and name prefix, sorted by name.
	/// </summary>
	public class PhaseFilter : DataFilter, Norlania.DataAccess.AbstractClasses.IDataFilter {

		#region Private Attributes

		private int _number;
		private string _name;

		#endregion // Private Attributes

		#region Constructors

		public PhaseFilter() : base() {
			Reset();
		}

		#endregion // Constructors

		#region Public Methods

		public override void Reset() {
			// -1 marks Number as unset, so phase number -1 cannot be searched for.
			_number = -1;
			_name = null;
		}

		/// <summary>
		/// The command must also be a select command, since it is cast to add the ordering, which
		/// happens even when no condition is added.
		/// </summary>
		public override void SetWhereClauses(IDbWhereClause selectCmd) {
			string tableName = PhaseCrud.Instance.TableName;
			PhaseData tempData = new PhaseData();

			if (_number != -1) {
				selectCmd.Where.AddWhere(tableName + tempData.Number.DatabaseField, _number);
			}

			// Name is a prefix match: "Pre" keeps phases named "Pre" and "Prep".
			if (!string.IsNullOrEmpty(_name)) {
				selectCmd.Where.AddWhereStartsWith(tableName + tempData.Name.DatabaseField, _name);
			}

			((IDbSelectCommand)selectCmd).AddOrderByField(tableName + tempData.Name.DatabaseField);
		}

		#endregion // Public Methods

		#region Public Properties

		public int Number {
			get { return _number; }
			set { _number = value; }
		}

		public string Name {
			get { return _name; }
			set { _name = value; }
		}

		#endregion // Public Properties

	} // PhaseFilter

} // SolneTec.DatabaseLayer.DataFilters
