/*
 * Merges employees and non-billable users into one in-memory list of User objects, which callers
 * can enumerate or turn into id/label pairs. Each Read method creates new EmployeeList and
 * NonBillableUserList instances and loads both with matching queries. It then replaces the
 * contents of the shared _users field, employees first. Enumeration and GetCoupleDataList show
 * whatever the last Read call left, and are empty before any call.
 */
using System.Collections;
using System.Collections.Generic;
using Norlania.BusinessLogic;
using Norlania.Library.DataStructure;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class AllUsersList : ICoupleDataList, IEnumerable<User>
    {
        /// <summary>
        /// Filled only by the Read methods, and each of them clears it first, so repeated calls do
        /// not accumulate entries.
        /// </summary>
        private List<User> _users = new List<User>();

        public AllUsersList()
        {
        }

        public int Count => _users.Count;

        public CoupleDataList GetCoupleDataList()
        {
            CoupleDataList resultList = new CoupleDataList();
            foreach (User user in _users)
            {
                // Keys are user ids and labels are the code-and-full-name text, in _users order:
                // employees first, then non-billable users.
                resultList.Add(user.Id, user.CodeAndFullName);
            }

            return resultList;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _users.GetEnumerator();
        }

        public IEnumerator<User> GetEnumerator()
        {
            return _users.GetEnumerator();
        }

        public void ReadAllIncludingDeletedRecords()
        {
            EmployeeList employees = new EmployeeList();
            NonBillableUserList nonBillableUsers = new NonBillableUserList();


            employees.ReadAllIncludingDeletedRecords();
            nonBillableUsers.ReadAllIncludingDeletedRecords();

            // The list is cleared only after both loads have returned, so if either read throws,
            // the previous contents stay in place.
            _users.Clear();
            foreach (Employee employee in employees)
            {
                _users.Add(employee);
            }

            foreach (NonBillableUser nonBillableUser in nonBillableUsers)
            {
                _users.Add(nonBillableUser);
            }
        }

        public void ReadAll()
        {
            EmployeeList employees = new EmployeeList();
            NonBillableUserList nonBillableUsers = new NonBillableUserList();

            employees.ReadAll();
            nonBillableUsers.ReadAll();

            _users.Clear();
            foreach (Employee employee in employees)
            {
                _users.Add(employee);
            }

            foreach (NonBillableUser nonBillableUser in nonBillableUsers)
            {
                _users.Add(nonBillableUser);
            }
        }

        /// <summary>
        /// Uses each list's own active-user query instead of the generic ReadAll.
        /// </summary>
        public void ReadActive()
        {
            EmployeeList employees = new EmployeeList();
            NonBillableUserList nonBillableUsers = new NonBillableUserList();

            employees.ReadActiveEmployees();
            nonBillableUsers.ReadActiveNonBillableUsers();

            _users.Clear();
            foreach (Employee employee in employees)
            {
                _users.Add(employee);
            }

            foreach (NonBillableUser nonBillableUser in nonBillableUsers)
            {
                _users.Add(nonBillableUser);
            }
        }
    }
}
