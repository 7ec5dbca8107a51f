/*
 * Read-only view of an employee's activity on a case, with date, description, duration, a factor,
 * a billable duration and its order within the day.
 */
using System;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    public interface IActivity
    {
        Guid Id { get; }
        DateTime Date { get; }
        Guid CaseId { get; }
        Case Case { get; }
        string Description { get; }
        Guid EmployeeId { get; }
        Employee Employee { get; }
        int Duration { get; }
        decimal Factor { get; }
        int BillableDuration { get; }
        int DayOrder { get; }
    }
}
