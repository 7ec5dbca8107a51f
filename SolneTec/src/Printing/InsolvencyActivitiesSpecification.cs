/*
 * Lays out a per-employee table of insolvency case activities over one or more pages. The
 * constructor builds employee and time-group lookups and a sorted enumerator over the activities.
 * CreateSpecificationPage is then called repeatedly, and each call fills a fresh table until the
 * page foot is reached. State kept between calls lets each call resume exactly where the previous
 * page stopped: the enumerator position, the current employee and a row carried over to the next
 * page.
 */
using Norlania.Library;
using System;
using System.Collections.Generic;
using System.Linq;
using SolneTec.BusinessLayer.Entities;
using Norlania.Library.Printing;
using Norlania.Library.Converters;

namespace SolneTec.Printing
{
    internal class InsolvencyActivitiesSpecification
    {
        /// <summary>
        /// Kept across page calls so each page continues from the activity after the last one
        /// printed.
        /// </summary>
        private IEnumerator<Activity> _specificationEnumerator;
        private IDictionary<Guid, Tijdschrijfgroep> _tijdschrijfgroepen;
        private IDictionary<Guid, Employee> _employees;
        private IEnumerable<Activity> _activities;
        /// <summary>
        /// Guid.Empty means no employee section has been started yet, which suppresses the total
        /// row before the first employee.
        /// </summary>
        private Guid _lastEmployeeId = Guid.Empty;

        private float _cmyTop;
        private float _cmyPageFootTop;

        private int _colSpecDate;
        private int _colSpecGroup;
        private int _colSpecName;
        private int _colSpecDescription;
        private int _colSpecTime;

        private StyleDefinitions _styleDefinitions;
        private ITemplateBody _templateBody;
        /// <summary>
        /// Activity row that overflowed the previous page; it is reprinted at the top of the next
        /// page under a repeated employee header.
        /// </summary>
        private PrintableTableCell[] _firstRowNextPage;

        public InsolvencyActivitiesSpecification(float cmyTop, IEnumerable<Activity> activities, StyleDefinitions styleDefinitions, ITemplateBody templateBody)
        {
            _cmyTop = cmyTop;
            _cmyPageFootTop = templateBody.CmyPageFootTop;
            _activities = activities;
            // One Employee per distinct id. The sort keys and name headers below index this
            // dictionary, so it must exist before the enumerator is first advanced.
            _employees = _activities.Select(activity => activity.EmployeeId).Distinct().Select(employeeId => new Employee(employeeId)).ToDictionary(employee => employee.Id);

			// The curator is taken from the case of the first activity; with no activities or no
			// case it falls back to Guid.Empty.
			var curatorId = _activities.FirstOrDefault()?.Case?.EmployeeId ?? Guid.Empty;
			// Puts the curator first (false sorts before true), then employees whose
			// IsFaillissementsmedewerker is false, then orders by first oath date. EmployeeId
			// keeps each employee's activities contiguous, which matters because a header and a
			// total row are emitted whenever EmployeeId changes. Date and day order come last.
			// LINQ defers the sort until the first MoveNext.
			_specificationEnumerator = _activities.OrderBy(act => act.EmployeeId != curatorId)
				.ThenBy(act => _employees[act.EmployeeId].IsFaillissementsmedewerker)
				.ThenBy(act => _employees[act.EmployeeId].DateFirstOath)
				.ThenBy(act => act.EmployeeId)
				.ThenBy(act => act.Date)
				.ThenBy(act => act.DayOrder).GetEnumerator();
			InitializeTijdschrijfgroepen();
            _styleDefinitions = styleDefinitions;
            _templateBody = templateBody;
        }

        private void InitializeTijdschrijfgroepen()
        {
            _tijdschrijfgroepen = new Dictionary<Guid, Tijdschrijfgroep>();
            // Activities without a group carry Guid.Empty and get a placeholder group numbered 0,
            // so the lookups in AddActivityLineToSpecificationTable always find an entry.
            foreach (var tijdschrijfgroepId in _activities.Select(activity => activity.TijdschrijfgroepId).Distinct())
            {
                if (tijdschrijfgroepId == Guid.Empty)
                {
                    _tijdschrijfgroepen.Add(Guid.Empty, new Tijdschrijfgroep { Id = Guid.Empty, Number = 0, Name = "Ongespecificeerd" });
                    continue;
                }
                var tijdschrijfgroep = new Tijdschrijfgroep(tijdschrijfgroepId);
                _tijdschrijfgroepen.Add(tijdschrijfgroepId, tijdschrijfgroep);
            }
        }

        /// <summary>
        /// Returns true when activities remain for a further page. Returns false when the list is
        /// finished and the last employee's total has been added, so callers keep calling until
        /// false.
        /// </summary>
        public bool CreateSpecificationPage(out ICollection<PrintableObject> result)
        {
            var table = new PrintableTable();
            table.CmxLeft = 2.5f;
            table.CmyTop = _cmyTop;

            result = new List<PrintableObject>(1);
            result.Add(table);

            // Each call builds a new table, so the column indices are reassigned on every page.
            SetColumnsForSpecificationTable(table);

            // On a continuation page, the header of the employee whose row overflowed is repeated,
            // then that row is placed first.
            if (_firstRowNextPage != null)
            {
                table.AddFullSpannedLine(_employees[_lastEmployeeId].FullName);
                table.UnderlineLastRow();
                table.AddRow(_firstRowNextPage);
                _firstRowNextPage = null;
            }
            while (_specificationEnumerator.MoveNext())
            {
                var specificationActivity = _specificationEnumerator.Current;

                if (_lastEmployeeId != specificationActivity.EmployeeId)
                {
                    // Closes the previous employee's section with its total before starting the
                    // new header. This is skipped for the first employee because _lastEmployeeId
                    // is still Guid.Empty.
                    AddEmployeeTotalRowInSpecificationTable(table, _lastEmployeeId);
                    _lastEmployeeId = specificationActivity.EmployeeId;
                    table.AddFullSpannedLine(_employees[specificationActivity.EmployeeId].FullName);
                    table.UnderlineLastRow();
                }

                AddActivityLineToSpecificationTable(table, specificationActivity);


                // The row is added first and measured after, so overflow is detected only once it
                // has happened.
                if (table.CmyCalculateHeight(_styleDefinitions, _templateBody) + table.CmyTop > _cmyPageFootTop)
                {
                    // Moves the overflowing row to the next page. If the row now last is a
                    // full-spanned employee header, it is dropped too so no page ends on a header;
                    // the next page rebuilds it from _lastEmployeeId. Otherwise the last remaining
                    // activity is underlined.
                    _firstRowNextPage = table.GetLastRow();
                    table.RemoveRow();

                    if (table.GetLastRow()[0].ColSpan > 1)
                        table.RemoveRow();
                    else
                        table.UnderlineLastRow();

                    return true; // meerdere pagina's..
                }
            }
            // All activities are placed, so the final employee's section is closed.
            AddEmployeeTotalRowInSpecificationTable(table, _lastEmployeeId);
            return false;
        }

        private void AddEmployeeTotalRowInSpecificationTable(PrintableTable table, Guid lastEmployeeId)
        {
            if (lastEmployeeId == Guid.Empty)
                return;
            // Sums over the whole activity list, not just this page, so a section split over pages
            // still shows the employee's full total. For example, durations 30, 45 and 60 give
            // 135, which is passed to MinutesToDigitalClock.
            var employeeTotalDuration = _activities.Where(activity => activity.EmployeeId == lastEmployeeId).Sum(activity => activity.Duration);
            table.UnderlineLastRow();
            var cells = new string[table.ColCount];
            cells[_colSpecDate] = "Totaal";
            cells[_colSpecTime] = NorlaniaToStringConverter.MinutesToDigitalClock(employeeTotalDuration);
            table.AddRow(cells);
            // The empty row separates this section from the next employee's header.
            table.AddEmptyRow();
        }

        private void SetColumnsForSpecificationTable(PrintableTable table)
        {
            // The widths add up to 17.0 cm, so with the table's 2.5 cm left edge the table reaches
            // 19.5 cm.
            _colSpecDate = table.AddColumn(2.2f);
            _colSpecGroup = table.AddColumn(1.2f, TextAlignment.Center);
            _colSpecName = table.AddColumn(3.5f);
            _colSpecDescription = table.AddColumn(8.3f);
            _colSpecTime = table.AddColumn(1.8f, TextAlignment.Right);
        }

        private void AddActivityLineToSpecificationTable(PrintableTable table, Activity activity)
        {
            var cells = new string[table.ColCount];
            cells[_colSpecDate] = NorlaniaToStringConverter.DateToString(activity.Date);
            // The group's abbreviation and name come from the lookup built from these same
            // activities, so every activity's group id is present.
            cells[_colSpecGroup] = _tijdschrijfgroepen[activity.TijdschrijfgroepId].Abbreviation;
            cells[_colSpecName] = _tijdschrijfgroepen[activity.TijdschrijfgroepId].Name;
            cells[_colSpecDescription] = activity.Description;
            cells[_colSpecTime] = NorlaniaToStringConverter.MinutesToDigitalClock(activity.Duration);
            table.AddRow(cells);
        }
    }
}
