/*
 * Keeps in-memory lookups of employees by id and of each case's default lawyer. Each map is
 * rebuilt from the database on the next lookup after a change event has cleared it. The single
 * Instance subscribes to the shared DataChangedEventListener in its constructor. Employee events
 * and case events each clear only their own dictionary, so one map can reload while the other
 * stays cached. GetByCaseId chains both maps: case id to lawyer id, then lawyer id to Employee.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using System;
using System.Collections.Generic;
using System.Linq;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;

namespace SolneTec.BusinessLayer
{
    public class EmployeeCache
    {
        /// <summary>
        /// Created during type initialization, so the event subscriptions are in place before any
        /// lookup runs.
        /// </summary>
        public static EmployeeCache Instance = new EmployeeCache();

        private Dictionary<Guid, Employee> _employees;
        private Dictionary<Guid, Guid> _caseOwners;

        private EmployeeCache()
        {
            DataChangedEventListener.Instance.EmployeeChanged += OnEmployeeChanged;
            DataChangedEventListener.Instance.CaseChanged += OnCaseChanged;
        }

        private void OnCaseChanged(object sender, DataChangedEventArgs e)
        {
            _caseOwners = null;
        }

        private void OnEmployeeChanged(object sender, DataChangedEventArgs e)
        {
            _employees = null;
        }

        private void InitializeCache()
        {
            InitializeEmployeesCache();
            InitializeCaseOwnersCache();
        }

        private void InitializeEmployeesCache()
        {
            if (_employees != null)
            {
                return;
            }
            var employees = new EmployeeList();
            // Deleted employees are included, so lawyer ids still stored on older cases resolve to
            // an Employee.
            employees.ReadAllIncludingDeletedRecords();
            _employees = employees.ToDictionary(employee => employee.Id);
        }

        private void InitializeCaseOwnersCache()
        {
            if (_caseOwners != null)
            {
                return;
            }
            _caseOwners = new Dictionary<Guid, Guid>();
            using (var select = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                // Reads one row per case, mapping CasesGUID to CasesDefaultLawyerGUID.
                select.TableName = "Cases";
                select.AddField("CasesGUID");
                select.AddField("CasesDefaultLawyerGUID");
                select.Execute();
                while (select.Read())
                {
                    var caseId = select.GetGuid("CasesGUID");
                    var lawyerId = select.GetGuid("CasesDefaultLawyerGUID");
                    _caseOwners.Add(caseId, lawyerId);
                }
            }
        }

        public Employee GetById(Guid id)
        {
            InitializeCache();
            if (_employees.TryGetValue(id, out var employee))
            {
                return employee;
            }
            return null;
        }

        /// <summary>
        /// Returns null when the case is not in the map or when its lawyer id is not a known
        /// employee.
        /// </summary>
        public Employee GetByCaseId(Guid caseId)
        {
            InitializeCache();
            if (_caseOwners.TryGetValue(caseId, out var employeeId))
            {
                return GetById(employeeId);
            }
            return null;
        }
    }
}
