/*
 * Lays out a client specification for offices whose license office name contains "Galtetia",
 * splitting invoiced activities and disbursements into page bodies. BeforePrint sorts the
 * invoice's activities into an enumerator, and CreateListPrintableObjects then walks three
 * sections in order: activities grouped by case and employee, optional totals per employee, and
 * disbursements grouped by case. Each section moves _currentSection on to the next one, so a
 * single call runs through all of them. The sections share one running height and pageBody. When a
 * table grows too tall, the page is closed with a subtotal and the next page opens with a
 * transport subtotal.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Norlania.Library.Converters;
using Norlania.Library.Printing;

using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.License;

namespace SolneTec.Printing
{
    /// <summary class="public">Controls the content of the pages for client's specification.</summary>
    public class GaltetiaSpecificationBody: SpecificationBody
    {
        /// <summary class="public">Initializes a new instance of the <see cref="GaltetiaSpecificationBody"/> class.</summary>
        public GaltetiaSpecificationBody() : base() { }

        /// <summary class="public">Tests if the conditions to use this printing object are matched in the current company.</summary>
        public static bool ConditionsOk()
        {
            // The Contains check is a case-sensitive substring match, so any office name holding
            // "Galtetia" anywhere qualifies.
            return LicenseManager.Instance.UserOfficeName.Contains("Galtetia");
        }

        /// <summary class="public">Does the operations required from the body object before the printing is started.</summary>
        /// <param name="bodyProperties">The body properties to take into account.</param>
        public override void BeforePrint(Dictionary<string, string> bodyProperties)
        {
            // The base preparation runs first, and the sorted enumerator is built afterwards.
            base.BeforePrint(bodyProperties);
            // The sort keeps each case's activities together, and within a case each employee's
            // activities, so the header logic in CreateListPrintableObjects only has to compare
            // each activity with the previous one. Employees are ordered by first-oath date, with
            // Id breaking ties, and then each employee's activities by date.
            _activities = _invoice.InvoicedActivities
                .OrderBy(activity => activity.Case.Number)
                .ThenBy(activity => activity.Employee.DateFirstOath)
                .ThenBy(activity => activity.Employee.Id)
                .ThenBy(activity => activity.Date).ToList().GetEnumerator();
        }

        /// <summary class="protected">Creates a list of collections of <see cref="PrintableObject"/> in which each collection will be in a different page.</summary>
        protected override void CreateListPrintableObjects()
        {
            _pageBodies = new List<ICollection<PrintableObject>>();

            // Vertical space already taken on the first page starts at the report head height.
            float height = _cmyReportHeadHeight;
            Collection<PrintableObject> pageBody = new Collection<PrintableObject>();
            PrintableTable table;

            Guid previousCaseId = Guid.Empty;
            Guid previousEmployeeId = Guid.Empty;

            // Each section block runs only when _currentSection matches, and each block sets the
            // next section at its end.
            if (_currentSection == SpecificationSection.ActivitySection)
            {
                // With no activities this block adds nothing, but the section still advances at
                // the end.
                if (_activities.MoveNext())
                {
                    // The first activity always opens a table with column headers, a case line and
                    // an employee line.
                    previousCaseId = _activities.Current.CaseId;
                    previousEmployeeId = _activities.Current.EmployeeId;
                    table = new PrintableTable();
                    pageBody.Add(table);

                    AddActivityColumns(table, height);

                    AddActivitiesCaseLine(table, _activities.Current.Case.Name);
                    AddActivitiesEmployeeLine(table, _activities.Current.Employee.FullName);
                    AddActivityLine(table, _activities.Current);

                    while(_activities.MoveNext())
                    {
                        // A change of case clears the remembered employee, so the employee line is
                        // repeated under the new case even when the employee is the same.
                        if (_activities.Current.CaseId != previousCaseId)
                            previousEmployeeId = Guid.Empty;

                        if (_activities.Current.CaseId != previousCaseId)
                        {
                            previousCaseId = _activities.Current.CaseId;
                            // The blank row, case line and two more blank rows act as a trial,
                            // checking that the case header fits with room below it.
                            table.AddEmptyRow();
                            AddActivitiesCaseLine(table, _activities.Current.Case.Name);
                            
                            table.AddEmptyRow();
                            table.AddEmptyRow();

                            if (CheckTableHeight(table))
                            {
                                // On overflow, all four trial rows are removed: one blank, the
                                // case line and two blanks. The case header is then rebuilt on the
                                // new page under the transport subtotal.
                                table.RemoveRows(4);

                                AddActivitiesSubtotalLine(table);

                                _pageBodies.Add(pageBody);
                                // The arguments are passed by reference, so PrepareNextPage can
                                // replace the height, page body and table that the rest of the
                                // loop keeps filling.
                                PrepareNextPage(ref height, ref pageBody, ref table);

                                AddActivityColumns(table, height);
                                AddActivitiesTransportSubtotalLine(table);

                                table.AddEmptyRow();
                                AddActivitiesCaseLine(table, _activities.Current.Case.Name);
                            }
                            else
                            {
                                // When it fits, only the last trial blank is removed, leaving
                                // blank, case line and blank. For example, 4 rows are added and 3
                                // are kept.
                                table.RemoveRow();
                            }
                        }
                        if (previousEmployeeId != _activities.Current.EmployeeId)
                        {
                            // A separating blank row is added only when the last row's date cell
                            // converts to a known date. An employee line leaves that cell unset
                            // because it only fills the description cell.
                            if (!NorlaniaTypeConverter.IsDateUnknown(NorlaniaTypeConverter.ToDateTime(table.GetLastRow()[_actDateIndex].Text)))
                            {
                                table.AddEmptyRow();
                            }
                            AddActivitiesEmployeeLine(table, _activities.Current.Employee.FullName);
                            previousEmployeeId = _activities.Current.EmployeeId;
                        }
                        AddActivityLine(table, _activities.Current);

                        // The height check comes after the activity line is added, so a line that
                        // overflows is taken back, the page is closed with a subtotal, and the
                        // line is added again after the transport subtotal on the new page.
                        if (CheckTableHeight(table))
                        {
                            RemoveActivityLine(table, _activities.Current);
                            AddActivitiesSubtotalLine(table);

                            _pageBodies.Add(pageBody);
                            PrepareNextPage(ref height, ref pageBody, ref table);

                            AddActivityColumns(table, height);
                            AddActivitiesTransportSubtotalLine(table);
                            AddActivityLine(table, _activities.Current);
                        }
                    }

                    AddActivitiesTotalLine(table);
                    // The section's table height plus one unit of gap is added, so the next
                    // section's table starts below it on the same page.
                    height += table.CmyCalculateHeight(_styles, this);
                    height += 1;
                }
                _currentSection = SpecificationSection.TotalsPerEmployeeSection;
            }

            if (_currentSection == SpecificationSection.TotalsPerEmployeeSection)
            {
                var invoicedActivities = new List<InvoicedActivity>();

                // The activity enumerator is rewound so the totals section can read every activity
                // again.
                _activities.Reset();
                // MoveNext is evaluated before the setting, and the setting defaults to false when
                // absent, so this section is skipped unless it is explicitly enabled.
                if (_activities.MoveNext() && Configuration.Instance.GetSettingAsBoolean("SpecificationTotalsPerEmployeeVisible", false))
                {
                    invoicedActivities.Add(_activities.Current);
                    table = new PrintableTable();
                    pageBody.Add(table);

                    AddTotalsPerEmployeeColumns(table, height);

                    while (_activities.MoveNext())
                    {
                        invoicedActivities.Add(_activities.Current);
                    }

                    var employeeList = GetEmployeeList(_activities);
                    var firstDataRow = true;

                    while (employeeList.MoveNext())
                    {
                        // Activities are matched to an employee by full name, not by Id.
                        var activities = invoicedActivities.Where(a => a.Employee.FullName == employeeList.Current);

                        List<EmployeeSalaryLine> employeeSalaryLines;

                        // The index checks pick the layout, and a column index of 0 or less counts
                        // as absent. With a billable-time column, lines are split per hour fee and
                        // client factor. For example, a fee of 80 with a client factor of 1.25
                        // gives a rate of 100.
                        if (_emplBillableTimeIndex > 0)
                            employeeSalaryLines = activities.GroupBy(activity => new { activity.Employee.FullName, activity.HourFee, activity.ClientFactor })
                                .Select(group => new EmployeeSalaryLine
                                {
                                    EmployeeName = group.Key.FullName,
                                    Duration = group.Sum(act => act.Duration),
                                    BillableTime = group.Sum(act => act.BillableDuration),
                                    HourRate = group.Key.HourFee * group.Key.ClientFactor,
                                    Amount = group.Sum(act => act.Amount),
                                }
                                ).ToList();

                        else if (_emplRateIndex > 0)
                            employeeSalaryLines = activities.GroupBy(activity => new { activity.Employee.FullName, activity.HourFee, activity.ClientFactor, activity.Factor })
                                .Select(group => new EmployeeSalaryLine
                                {
                                    EmployeeName = group.Key.FullName,
                                    Duration = group.Sum(act => act.Duration),
                                    HourRate = group.Key.HourFee * group.Key.ClientFactor * group.Key.Factor,
                                    Amount = group.Sum(act => act.Amount),
                                }
                                ).ToList();

                        else
                            employeeSalaryLines = new List<EmployeeSalaryLine> {
                                        new EmployeeSalaryLine {
                                            // With neither column, each employee gets one line
                                            // with summed duration and amount, and a rate of 0.
                                            EmployeeName = employeeList.Current,
                                            Duration = activities.Sum(act => act.Duration),
                                            HourRate = 0,
                                            Amount = activities.Sum(act => act.Amount),
                                        }
                                };

                        // Only an employee's first salary line shows the name, and further rates
                        // for the same employee are printed with a blank name.
                        var firstEmployeeSalary = true;

                        foreach (var employeeSalaryLine in employeeSalaryLines)
                        {
                            AddTotalsPerEmployeeLine(
                                table, 
                                firstEmployeeSalary ? employeeList.Current : string.Empty,
                                employeeSalaryLine.Duration,
                                employeeSalaryLine.BillableTime,
                                employeeSalaryLine.HourRate,
                                employeeSalaryLine.Amount);

                            // On overflow the new row is removed. If the table holds no data row
                            // yet, it is taken off the page being closed, so a header without rows
                            // is not left at the page foot.
                            if (CheckTableHeight(table))
                            {
                                table.RemoveRow();

                                //46102: Puede ocurrir que el quede un registro sin título al final de página
                                //       Se añade una comprobación en el bucle para darse cuenta que es la primera fila
                                //       de datos de la tabla y en dicho caso se elimina la tabla de la lista de la página anterior
                                if (firstDataRow)
                                    pageBody.Remove(table);

                                _pageBodies.Add(pageBody);

                                PrepareNextPage(ref height, ref pageBody, ref table);

                                AddTotalsPerEmployeeColumns(table, height);

                                // On the new page the employee name is always printed, even for a
                                // second rate line, so the row is not left without a name.
                                AddTotalsPerEmployeeLine(
                                    table, 
                                    employeeList.Current,
                                    employeeSalaryLine.Duration,
                                    employeeSalaryLine.BillableTime,
                                    employeeSalaryLine.HourRate,
                                    employeeSalaryLine.Amount);
                            }

                            firstEmployeeSalary = false;
                        }

                        firstDataRow = false;
                    }

                    AddEmployeeTotalLine(table);
                    // This is the same height accumulation as after the activity table, with one
                    // unit of gap.
                    height += table.CmyCalculateHeight(_styles, this);
                    height += 1;
                }
                // The disbursement section does not advance _currentSection, so nothing runs after
                // it.
                _currentSection = SpecificationSection.DisbursementSection;
            }

            // The case tracker is cleared so the first disbursement gets a case line, unless its
            // CaseId is Guid.Empty.
            previousCaseId = Guid.Empty;

            if (_currentSection == SpecificationSection.DisbursementSection)
            {
                if (_disbursements.MoveNext())
                {
                    table = new PrintableTable();
                    pageBody.Add(table);

                    AddDisbursementColumns(table, height);

                    // The null check applies only to the first disbursement, and
                    // AddDisbursementLine is still called with that value.
                    if (_disbursements.Current != null && _disbursements.Current.CaseId != previousCaseId)
                    {
                        previousCaseId = _disbursements.Current.CaseId;
                        AddDisbursementsCaseLine(table, _disbursements.Current.Case.Name);
                    }

                    AddDisbursementLine(table, _disbursements.Current);

                    while (_disbursements.MoveNext())
                    {
                        if (_disbursements.Current.CaseId != previousCaseId)
                        {
                            // A blank row, the case line and another blank row are added as a
                            // trial, like in the activity section but with one trailing blank.
                            table.AddEmptyRow();
                            previousCaseId = _disbursements.Current.CaseId;
                            AddDisbursementsCaseLine(table, _disbursements.Current.Case.Name);

                            table.AddEmptyRow();

                            if (CheckTableHeight(table))
                            {
                                // On overflow all three trial rows are removed, in order: the
                                // trailing blank, the header and the leading space.
                                table.RemoveRow();
                                table.RemoveRow();  // cabecera
                                table.RemoveRow();  // espacio

                                AddDisbursementsSubtotalLine(table);

                                _pageBodies.Add(pageBody);
                                PrepareNextPage(ref height, ref pageBody, ref table);

                                AddDisbursementColumns(table, height);
                                AddDisbursementsTransportSubtotalLine(table);

                                table.AddEmptyRow();
                                AddDisbursementsCaseLine(table, _disbursements.Current.Case.Name);
                            }
                            else
                            {
                                // When it fits, only the trailing trial blank is dropped.
                                table.RemoveRow();
                            }
                        }
                        AddDisbursementLine(table, _disbursements.Current);

                        // An overflowing disbursement line moves to the next page in the same way
                        // as an activity line.
                        if (CheckTableHeight(table))
                        {
                            RemoveDisbursementLine(table, _disbursements.Current);

                            AddDisbursementsSubtotalLine(table);

                            _pageBodies.Add(pageBody);
                            PrepareNextPage(ref height, ref pageBody, ref table);

                            AddDisbursementColumns(table, height);
                            AddDisbursementsTransportSubtotalLine(table);
                            AddDisbursementLine(table, _disbursements.Current);
                        }
                    }
                    // Height is not updated here because nothing is placed after the disbursement
                    // table.
                    AddDisbursementsTotalLine(table);
                }
            }

            // The last page body is always added, even if it is empty, so the list is never left
            // without a page.
            _pageBodies.Add(pageBody);

            // The page enumerator is rebuilt here, after all pages are complete.
            _enumeratorPageBodies = _pageBodies.GetEnumerator();
        }

        /// <summary class="protected">Adds the line with the employee name.</summary>
        /// <param name="table">Adds the row into this table.</param>
        /// <param name="employeeName">Employee name to add.</param>
        protected void AddActivitiesEmployeeLine(PrintableTable table, string employeeName)
        {
            // The array is sized to the table's column count, and only the description cell is
            // filled, which leaves every other cell null.
            string[] cells = new string[table.ColCount];
            cells[_actDescriptionIndex] = employeeName;
            table.AddRow(cells, "Case");
        }
    }
}
