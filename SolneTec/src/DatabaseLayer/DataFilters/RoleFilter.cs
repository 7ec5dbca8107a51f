/*
 * Filters roles by exact number, by name or code containing a text, and by whether a role counts
 * as customized, which is decided from its number alone. Each criterion is skipped at its Reset
 * value: number -1, null text, or Unknown.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
	public class RoleFilter : DataFilter, IDataFilter
	{
		#region Private constant(s)
		
		/// <summary>
		/// Boundary between built-in and customized roles. True keeps numbers of 100 and up and
		/// False keeps numbers below 100, so role 100 counts as customized and role 99 does not.
		/// </summary>
		private const int _minCustomizedRoleNumber = 100;

		#endregion

		#region Private members

		/// <summary>
		/// -1 is the unset marker, so 0 and any other negative number still add an exact-number
		/// condition.
		/// </summary>
		int _number;
		string _name;
		string _code;
		Trivalent _isCustomizedRole;

		#endregion

		#region Public properties

		public int Number
		{
			get { return _number; }
			set { _number = value; }
		}
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		public string Code
		{
			get { return _code; }
			set { _code = value; }
		}
		public Trivalent IsCustomizedRole
		{
			get { return _isCustomizedRole; }
			set { _isCustomizedRole = value; }
		}

		#endregion

		#region Constructor
		
		public RoleFilter() : base()
		{
			this.Reset();
		}

		#endregion

		#region Public methods

		public override void Reset()
		{
			_number = -1;
			_name = null;
			_code = null;
			_isCustomizedRole = Trivalent.Unknown;
		}

		public override void SetWhereClauses(IDbWhereClause selectCmd)
		{
			string tableName = RoleCrud.Instance.TableName;
			RoleData dummyData = new RoleData();

			// Number filter.
			if (_number != -1)
			{
				selectCmd.Where.AddWhere(tableName + dummyData.Number.DatabaseField, _number);
			}

			// Name filter.
			if (!String.IsNullOrEmpty(_name))
			{
				// Name and Code match when they contain the value, wildcard characters escaped.
				// A null or empty value adds no condition.
				selectCmd.Where.AddWhereContains(tableName + dummyData.Name.DatabaseField, _name);
			}

			// Code filter.
			if (!String.IsNullOrEmpty(_code))
			{
				selectCmd.Where.AddWhereContains(tableName + dummyData.Code.DatabaseField, _code);
			}

			// Filter customized roles.
			if (_isCustomizedRole == Trivalent.True)
			{
				selectCmd.Where.AddWhere(tableName + dummyData.Number.DatabaseField, _minCustomizedRoleNumber, DbFieldComparer.NotSmallerThan);
			}
			else if (_isCustomizedRole == Trivalent.False)
			{
				// Unknown matches neither branch and leaves the number range open.
				selectCmd.Where.AddWhere(tableName + dummyData.Number.DatabaseField, _minCustomizedRoleNumber, DbFieldComparer.SmallerThan);
			}
		}

		#endregion
	}
}
