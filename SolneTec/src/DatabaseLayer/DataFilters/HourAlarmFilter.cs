/*
 * Turns optional hour-alarm criteria into conditions on a select command's where clause. Callers
 * set the properties and then pass the command to SetWhereClauses. Each criterion still at its
 * Reset value adds nothing, so a fresh filter matches every row.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using System;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
	public class HourAlarmFilter : DataFilter, IDataFilter
	{
		// Fields:
		Guid _policyId;
		Guid _caseId;
		/// <summary>
		/// -1 after Reset marks the hour limit as unset. Any value of zero or more turns the hours
		/// condition on, using the NotGreaterThan comparer.
		/// </summary>
		decimal _ltHours;
		/// <summary>
		/// This is Unknown after Reset, which adds no shown condition. The IsShown property exposes
		/// it as a bool.
		/// </summary>
		Trivalent _isShown;

		// Public properties:
		public Guid PolicyId
		{
			get { return _policyId; }
			set { _policyId = value; }
		}

		public Guid CaseId
		{
			get { return _caseId; }
			set { _caseId = value; }
		}

		public decimal LessThanHours
		{
			get { return _ltHours; }
			set { _ltHours = value; }
		}

		public bool IsShown
		{
			get { return TrivalentLogic.ToBool(_isShown); }
			set { _isShown = TrivalentLogic.ToTrivalent(value); }
		}

		// Constructor:
		public HourAlarmFilter()
			: base()
		{
			Reset();
		}

        // Public methods:
		public override void Reset()
		{
			_policyId = Guid.Empty;
			_caseId = Guid.Empty;
			_ltHours = -1;
			_isShown = Trivalent.Unknown;
		}

        public override void SetWhereClauses(IDbWhereClause selectCmd)
		{
			// Per zaak
			var tableName = HourAlarmCrud.Instance.TableName;
			// Created only to read column names from its fields. Each column name is prefixed with
			// the table name.
			var dummyData = new HourAlarmData();

            if (this._caseId != Guid.Empty)
			{
				selectCmd.Where.AddWhere(tableName + dummyData.CaseId.DatabaseField, 
					this._caseId);
			}

			if (this._policyId != Guid.Empty)
			{
				selectCmd.Where.AddWhere(tableName + dummyData.FeePolicyId.DatabaseField, 
					this._policyId);
			}

            // Hours minder dan 
			if (this._ltHours >= 0)
			{
				selectCmd.Where.AddWhere(tableName + dummyData.Hours.DatabaseField, 
					_ltHours, DbFieldComparer.NotGreaterThan);
			}
			
			// Is shown = true/false
			if (this._isShown != Trivalent.Unknown)
			{
				selectCmd.Where.AddWhere(tableName + dummyData.IsShown.DatabaseField, 
					TrivalentLogic.ToBool(_isShown));
            }
		}
	}
}
