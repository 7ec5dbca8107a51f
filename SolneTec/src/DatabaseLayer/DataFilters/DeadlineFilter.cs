/*
 * Turns optional deadline search criteria into conditions on the select command's Where clause.
 * The constructor calls Reset, so a new filter adds no conditions until properties are set. Each
 * criterion counts only when it differs from its reset value: Guid.Empty, null, DateUnknown,
 * AgendaType.Undefined or Trivalent.Unknown. SetWhereClauses adds the date, id and finished-state
 * conditions through the helper methods. It then adds employee, case, type, selected-employee and
 * tag conditions, each as its own entry on the same Where clause.
 */
using System;
using System.Collections.Generic;

using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;

using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataFilters {

	public class DeadlineFilter : DataFilter, IDataFilter, IDataFilterWithTagId {

		#region Private Attributes

		private DateTime _from;
		private DateTime _to;

		private Guid _employeeId;
		private Guid _caseId;
		private IEnumerable<Guid> _caseIds;

		private AgendaType _type;
		private List<AgendaType> _types;

		private Trivalent _isFinished;
		private Boolean _showRecentlyChanged;
		
		private Guid _itemId;
		private IEnumerable<Guid> _ids;
		private IEnumerable<Guid> _selectedEmployees;
		private Guid _tagId;

		#endregion // Private Attributes

		#region Constructors

		public DeadlineFilter() : base() {
			Reset();
		}

		#endregion // Constructors

		#region Public Methods

		/// <summary>
		/// Puts the criteria back to their unset values, so SetWhereClauses skips them.
		/// WithoutDateOrBefore is reset here too, even though it is an auto-property.
		/// </summary>
		public override void Reset() {
			_from = NorlaniaTypeConverter.DateUnknown;
			_to = NorlaniaTypeConverter.DateUnknown;
			_employeeId = Guid.Empty;
			_caseId = Guid.Empty;
			_caseIds = null;
			_type = AgendaType.Undefined;
			_types = null;
			_isFinished = Trivalent.Unknown;
			_showRecentlyChanged = false;
			_itemId = Guid.Empty;
			_selectedEmployees = null;
			_tagId = Guid.Empty;
			WithoutDateOrBefore = NorlaniaTypeConverter.DateUnknown;
		}

		// Override Method

		public override void SetWhereClauses(IDbWhereClause selectCmd) {
			DeadlineData tempData = new DeadlineData();
			String tableName = DeadlineCrud.Instance.TableName;

			SetDateWhereClause(selectCmd, tableName + tempData.Date.DatabaseField);
			SetIdWhereClause(selectCmd, tableName);
			SetIsFinishedWhereClause(selectCmd, tableName, tableName + tempData.IsFinished.DatabaseField);

			if(_employeeId != Guid.Empty) {
				selectCmd.Where.AddWhere(	tableName + tempData.EmployeeId.DatabaseField, _employeeId);
			}

			// A single case id takes priority, and CaseIds is ignored whenever CaseId is set.
			if(_caseId != Guid.Empty) {
				selectCmd.Where.AddWhere(tableName + tempData.CaseId.DatabaseField, _caseId);
			}
			else if(_caseIds != null) {
				selectCmd.Where.AddWhere(tableName + tempData.CaseId.DatabaseField, _caseIds);
			}

			// Type and Types are not exclusive, so when both are set, both conditions are added to
			// the same Where clause.
			if(_type != AgendaType.Undefined) {
				selectCmd.Where.AddWhere(tableName + tempData.Type.DatabaseField, _type);
			}
			if(_types != null) {
				selectCmd.Where.AddWhere(tableName + tempData.Type.DatabaseField, _types);
			}

			if (_selectedEmployees != null) {
				selectCmd.Where.AddWhere(tableName + tempData.EmployeeId.DatabaseField, _selectedEmployees);
			}

			// A tag restricts deadlines to those whose GUID is in the DeadlineId column of
			// tag-link rows whose TagId equals _tagId. This is built with AddWhereIn against the
			// tag table.
			if (!_tagId.Equals(Guid.Empty)) {
				String tagTable = DeadlineTagCrud.Instance.TableName;
				DeadlineTagData deadlineTempData = new DeadlineTagData();
				selectCmd.Where.AddWhereIn(tableName + "GUID", tagTable, tagTable + deadlineTempData.DeadlineId.DatabaseField, new WhereClause.Condition[] {
					new WhereClause.Condition() { FieldName = tagTable + deadlineTempData.TagId.DatabaseField, Value = _tagId }
				});
			}
		}

		/// <summary>
		/// When from and to are equal and known, the method adds an exact-date match and returns at
		/// once, which also skips WithoutDateOrBefore. Otherwise each known bound adds an inclusive
		/// limit on its own. For example, a known from with an unknown to adds only "date not
		/// smaller than from".
		/// </summary>
		protected void SetDateWhereClause(IDbWhereClause selectCmd, String dateColumn) {
			if(_from.Equals(_to) && !NorlaniaTypeConverter.IsDateUnknown(_from)) {
				selectCmd.Where.AddWhere(dateColumn, _from);
				return;
			}
			if(!NorlaniaTypeConverter.IsDateUnknown(_from)) {
				selectCmd.Where.AddWhere(dateColumn, _from, DbFieldComparer.NotSmallerThan);
			}
			if(!NorlaniaTypeConverter.IsDateUnknown(_to)) {
				selectCmd.Where.AddWhere(dateColumn, _to, DbFieldComparer.NotGreaterThan);
			}
			// Adds an OR group that matches rows with no date or a date strictly before the
			// cutoff. A row dated exactly on the cutoff is excluded.
			if(!NorlaniaTypeConverter.IsDateUnknown(WithoutDateOrBefore)) {
				WhereClause noDataCondition = new WhereClause();
				noDataCondition.AddWhereIsNullOrStringEmpty(dateColumn);

				WhereClause beforeCondition = new WhereClause();
				beforeCondition.AddWhere(dateColumn, WithoutDateOrBefore, DbFieldComparer.SmallerThan);

				selectCmd.Where.AddWhereOr(noDataCondition, beforeCondition);
			}
		}

		/// <summary>
		/// A non-empty single id wins, and the id list is then not applied.
		/// </summary>
		protected void SetIdWhereClause(IDbWhereClause selectCmd, String tableName) {
			if(_itemId != Guid.Empty) {
				selectCmd.Where.AddWhere(tableName + "GUID", _itemId);
				return;
			}
			if(_ids != null) {
				selectCmd.Where.AddWhere(tableName + "GUID", _ids);
			}
		}

		/// <summary>
		/// Writes a raw SQL fragment. When finished is False, a NULL column counts as not finished.
		/// The whole fragment goes in parentheses so its ORs cannot mix with the other conditions.
		/// ShowUpdatedToday only has an effect when IsFinished is set.
		/// </summary>
		protected void SetIsFinishedWhereClause(IDbWhereClause selectCmd, String tableName, String isFinishedColumn) {
			if (_isFinished == Trivalent.Unknown) {
				return;
			}
			String isFinishedClause = null;
			switch(_isFinished) {
				case Trivalent.True:
					isFinishedClause = isFinishedColumn + "=1";
					break;
				case Trivalent.False:
					isFinishedClause = isFinishedColumn + " IS NULL OR " + isFinishedColumn + "=0";
					break;
			}
			if(isFinishedClause != null) {
				if(_showRecentlyChanged) {
					isFinishedClause += " OR ";
					isFinishedClause += tableName;
					isFinishedClause += "LastModifiedTime > ";
					// The OR branch also takes rows modified after the start of today, whatever
					// their finished state.
					isFinishedClause += DataCommandFactory.Instance.ConvertToSqlValue(DateTime.Today);
				}
				selectCmd.Where.AddWhere("(" + isFinishedClause + ")");
			}
		}

		#endregion // Public Methods

		#region Public Properties

		public DateTime FromDate {
			get { return _from; }
			set { _from = value; }
		}

		public DateTime ToDate {
			get { return _to; }
			set { _to = value; }
		}

		public DateTime WithoutDateOrBefore { get; set; }

		public Guid EmployeeId {
			get { return _employeeId; }
			set { _employeeId = value; }
		}

		public Guid CaseId {
			get { return _caseId; }
			set { _caseId = value; }
		}
		public IEnumerable<Guid> CaseIds {
			get { return _caseIds; }
			set { _caseIds = value; }
		}

		public AgendaType Type {
			get { return _type; }
			set { _type = value; }
		}
		public List<AgendaType> Types {
			get { return _types; }
			set { _types = value; }
		}

		public Trivalent IsFinished {
			get { return _isFinished; }
			set { _isFinished = value; }
		}

		public Boolean ShowUpdatedToday {
			get { return _showRecentlyChanged; }
			set { _showRecentlyChanged = value; }
		}

		public Guid Id {
			get { return _itemId; }
			// Setting a non-empty id clears the id list, so only the single id is applied.
			set {
				_itemId = value;
				if(_itemId != Guid.Empty) {
					_ids = null;
				}
			}
		}

		public IEnumerable<Guid> SelectedEmployees { get => _selectedEmployees; set => _selectedEmployees = value; }

		public Guid TagId { get => _tagId; set => _tagId = value; }

		#endregion // Public Properties

	} // DeadlineFilter

} // SolneTec.DatabaseLayer.DataFilters
