/*
 * Loads employees through the employee CRUD and builds "code - name" pairs for selection lists.
 * ReadListContainingAtLeast widens the read in steps (active employees, then all, then all
 * including deleted records) until every requested id is loaded, so a list can still show an
 * employee who has since become inactive or been deleted.
 */
using System;
using System.Linq;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using Norlania.BusinessLogic;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataTypes;
using System.Collections.Generic;


namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class EmployeeList : GenericEntityList<Employee>, ICoupleDataList
    {
        public EmployeeList()
        {
            SetCrud(EmployeeCrud.Instance);
        }


        public void ReadActiveEmployees()
        {
            EmployeeFilter filter = new EmployeeFilter();
            filter.IsActive = true;
            ReadList(filter);
        }

        #region ICoupleDataList

        public CoupleDataList GetCoupleDataList()
        {
            var result = new CoupleDataList();

            foreach (EmployeeData data in _dataList.Cast<EmployeeData>())
            {
                result.Add(data.RecordInformation.Id, StringTools.JoinSkipEmpty(" - ", data.Code.Value, data.Name.Value));
            }

            return result;
        }

        #endregion ICoupleDataList

        /// <summary>
        /// A value that is not a Guid, null included, gives an empty id list, so only the active
        /// employees are read.
        /// </summary>
        public void ReadListContainingAtLeast(object employeeId)
        {

            var employeeIds = new List<Guid>();
            if (employeeId is Guid)
            {
                employeeIds.Add((Guid)employeeId);
            }
            ReadListContainingAtLeast(employeeIds);
        }

        /// <summary>
        /// Each later read replaces the earlier result, so the list ends as the first of the three
        /// reads that covers every requested id, or the widest one.
        /// </summary>
        public void ReadListContainingAtLeast(IEnumerable<Guid> employeeIds)
        {
            ReadActiveEmployees();

            // Empty ids and duplicates are dropped; if none remain, the active-only read stands.
            var searchForIds = employeeIds.Where(id => id != Guid.Empty).Distinct().ToList();
            if (!searchForIds.Any())
            {
                return;
            }
            if (Contains(searchForIds))
            {
                return;
            }

            // Active employees did not cover every id, so all employees are tried next.
            ReadAll();
            if (Contains(searchForIds))
            {
                return;
            }

            // Last step, taken without a further check: ids missing even here stay absent.
            ReadAllIncludingDeletedRecords();
        }

        /// <summary>
        /// True only when every requested id is among the loaded employees; for an empty request
        /// All returns true.
        /// </summary>
        private bool Contains(List<Guid> shouldContainIds)
        {
            var thisContains = this.Select(employee => employee.Id).ToList();
            return shouldContainIds.All(id => thisContains.Contains(id));
        }
    }
}
