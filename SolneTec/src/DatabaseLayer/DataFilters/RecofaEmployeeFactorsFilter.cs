/*
 * Restricts employee-factor queries to one employee. SetWhereClauses adds an EmployeeId condition
 * when EmployeeId is non-empty and nothing otherwise, so after construction or Reset the filter
 * matches every row.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class RecofaEmployeeFactorsFilter : DataFilter, IDataFilter
    {
        // Fields:
        Guid _employeeId;

        // Public properties:
        public Guid EmployeeId
        {
            get { return this._employeeId; }
            set { this._employeeId = value; }
        }

        // Constructor:
        public RecofaEmployeeFactorsFilter()
            : base()
        {
            this.Reset();
        }

        // Public methods:
        public override void Reset()
        {
            this._employeeId = Guid.Empty;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            // Instantiated only so its EmployeeId field can supply the column name, which is
            // appended to the table name.
            RecofaEmployeeFactorsData dummyData = new RecofaEmployeeFactorsData();

            if (this._employeeId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(RecofaEmployeeFactorsCrud.Instance.TableName + dummyData.EmployeeId.DatabaseField, this._employeeId);
            }
        }
    }
}
