/*
 * Builds the conditions of a tag query from a code, a name and eight availability flags. The
 * constructor calls Reset, so a new filter has no criteria set; callers assign properties and then
 * hand a where-clause command to SetWhereClauses. Each criterion that is set adds its own
 * condition on one column, and unset criteria add nothing. Each flag is skipped at
 * Trivalent.Unknown and otherwise becomes an equality test against a boolean through
 * TrivalentLogic.ToBool.
 */
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    /// <summary>
    /// Summary description for TagFilter.
    /// </summary>
    public class TagFilter : DataFilter, IDataFilter
    {
        #region Private fields

		/// <summary>
		/// Code and name use string.Empty as "not set". Any other value, including null, is
		/// compared for equality.
		/// </summary>
		private string _code;
		private string _name;
		/// <summary>
		/// Each availability flag maps to one boolean column: Unknown leaves that column
		/// unconstrained, while True or False requires the column to equal that value.
		/// </summary>
		private Trivalent _availableForRelations;
		private Trivalent _availableForCases;
		private Trivalent _availableForActivities;
		private Trivalent _availableForDisbursements;
		private Trivalent _availableForInvoices;
		private Trivalent _availableForReminders;
		private Trivalent _availableForDeadlines;
		private Trivalent _availableForEscrowAccount;

		#endregion

		#region Public properties

		public string Code
		{
			get { return _code; }
			set { _code = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public Trivalent AvailableForRelations
		{
			get { return _availableForRelations; }
			set { _availableForRelations = value; }
		}

		public Trivalent AvailableForCases
		{
			get { return _availableForCases; }
			set { _availableForCases = value; }
		}

		public Trivalent AvailableForActivities
		{
			get { return _availableForActivities; }
			set { _availableForActivities = value; }
		}

		public Trivalent AvailableForDisbursements
		{
			get { return _availableForDisbursements; }
			set { _availableForDisbursements = value; }
		}

		public Trivalent AvailableForInvoices
		{
			get { return _availableForInvoices; }
			set { _availableForInvoices = value; }
		}

		public Trivalent AvailableForReminders
		{
			get { return _availableForReminders; }
			set { _availableForReminders = value; }
		}

		public Trivalent AvailableForDeadlines
		{
			get { return _availableForDeadlines; }
			set { _availableForDeadlines = value; }
		}

		public Trivalent AvailableForEscrowAccount
		{
			get { return _availableForEscrowAccount; }
			set { _availableForEscrowAccount = value; }
		}

		#endregion

		#region Constructor

		public TagFilter() : base()
        {
            // Without Reset the strings would start as null, and null differs from string.Empty,
            // so a fresh filter would add Code and Name conditions.
            this.Reset();
        }

        #endregion

        #region Public methods

		/// <summary>
		/// Everything starts unset, so a new filter matches every tag.
		/// </summary>
		public override void Reset()
		{
			_code = string.Empty;
            _name = string.Empty;
            _availableForRelations = Trivalent.Unknown;
            _availableForCases = Trivalent.Unknown;
            _availableForActivities = Trivalent.Unknown;
			_availableForDisbursements = Trivalent.Unknown;
			_availableForInvoices = Trivalent.Unknown;
			_availableForReminders = Trivalent.Unknown;
			_availableForDeadlines = Trivalent.Unknown;
			_availableForEscrowAccount = Trivalent.Unknown;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            // This instance is only used to read column names; none of its values are read.
            TagData dummyData = new TagData();

            // Each condition's column is this table name concatenated with the field's
            // DatabaseField.
            string tableName = TagCrud.Instance.TableName;

			// Code.
			if (_code != string.Empty)
			{
				// This is an exact equality test, not a contains match, so a partial code matches
				// no tag.
				selectCmd.Where.AddWhere(tableName + dummyData.Code.DatabaseField, _code);
			}

			// Name.
            if (_name != string.Empty)
            {
                selectCmd.Where.AddWhere(tableName + dummyData.Name.DatabaseField, _name);
            }

            // Available for Relations.
            if (_availableForRelations != Trivalent.Unknown)
            {
                // The Unknown guard means ToBool only ever receives True or False here.
                selectCmd.Where.AddWhere(tableName + dummyData.AvailableForRelations.DatabaseField, TrivalentLogic.ToBool(_availableForRelations));
            }

			// Available for Cases.
			if (_availableForCases != Trivalent.Unknown)
			{
				// For example, AvailableForCases True with AvailableForInvoices False adds two
				// conditions: the cases column must be true and the invoices column must be false.
				selectCmd.Where.AddWhere(tableName + dummyData.AvailableForCases.DatabaseField, TrivalentLogic.ToBool(_availableForCases));
			}

			// Available for Activities.
            if (_availableForActivities != Trivalent.Unknown)
            {
                selectCmd.Where.AddWhere(tableName + dummyData.AvailableForActivities.DatabaseField, TrivalentLogic.ToBool(_availableForActivities));
            }

			// Available for Disbursements.
			if (_availableForDisbursements != Trivalent.Unknown)
			{
				selectCmd.Where.AddWhere(tableName + dummyData.AvailableForDisbursements.DatabaseField, TrivalentLogic.ToBool(_availableForDisbursements));
			}

			// Available for Invoices.
			if (_availableForInvoices != Trivalent.Unknown)
			{
				selectCmd.Where.AddWhere(tableName + dummyData.AvailableForInvoices.DatabaseField, TrivalentLogic.ToBool(_availableForInvoices));
			}

			// Available for Reminders.
			if (_availableForReminders != Trivalent.Unknown)
			{
				selectCmd.Where.AddWhere(tableName + dummyData.AvailableForReminders.DatabaseField, TrivalentLogic.ToBool(_availableForReminders));
			}

			// Available for Deadlines.
			if (_availableForDeadlines != Trivalent.Unknown)
			{
				selectCmd.Where.AddWhere(tableName + dummyData.AvailableForDeadlines.DatabaseField, TrivalentLogic.ToBool(_availableForDeadlines));
			}

			// Available for Escrow Account.
			if (_availableForEscrowAccount != Trivalent.Unknown)
			{
				// This is the last check; with both strings empty and every flag Unknown, the
				// method adds nothing to the where clause.
				selectCmd.Where.AddWhere(tableName + dummyData.AvailableForEscrowAccount.DatabaseField, TrivalentLogic.ToBool(_availableForEscrowAccount));
			}
		}

		#endregion
	}
}
