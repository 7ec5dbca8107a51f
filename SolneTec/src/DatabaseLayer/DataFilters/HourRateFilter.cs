/*
 * Restricts hour rate rows by employee, by policy, or by both. Guid.Empty means the criterion is
 * unset. The constructor calls Reset, so a new filter adds no conditions.
 */
using System;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataFilters
{
    class HourRateFilter : DataFilter, IDataFilter
    {
        private Guid _policyId;

        private Guid _employeeId;

        public HourRateFilter()
        {
            Reset();
        }

        /// <summary>
        /// Guid.Empty is the value SetWhereClauses treats as no condition.
        /// </summary>
        public override void Reset()
        {
            _policyId = Guid.Empty;
            _employeeId = Guid.Empty;
        }

        /// <summary>
        /// When both ids are set, both conditions are added and a row must match both.
        /// </summary>
        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            HourRateData hourRateData= new HourRateData();
            if(_employeeId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(HourRateCrud.Instance.TableName+hourRateData.EmployeeId.DatabaseField, _employeeId);
            }
            if (_policyId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(HourRateCrud.Instance.TableName+hourRateData.PolicyId.DatabaseField, _policyId);
            }
        }

        public Guid PolicyId
        {
            get { return _policyId; }
            set { _policyId = value; }
        }
        public Guid EmployeeId
        {
            get { return _employeeId; }
            set { _employeeId = value; }
        }
    }
}
