/*
 * Lays out the body pages of an insolvency salary request printout as a state machine driven by
 * repeated CreatePageContent calls. The first call yields an empty first page. Later calls print a
 * totals table for each period: a period header, the curator, then lawyers and insolvency
 * employees, spilling onto continuation pages when the table runs out of room. After the last
 * period it prints a disbursements page if there are disbursements, and then hands activity pages
 * to an InsolvencyActivitiesSpecification. SalaryRequest must be assigned before BeforePrint,
 * which resets all per-print state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.Library.Printing;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.VariableDefinitions;

namespace SolneTec.Printing
{
    public class InsolvencySalaryRequestBody : DocumentBody
    {
        // Means is optional - there is a default value of 2.5 cm
        private float _cmxLeft = 2.5f;

        // Signifies control of document printing flow
        private PageEnumeration _pageType;
        private enum PageEnumeration
        {
            FirstPage,
            FirstSpecificationPage,
            ContinuingSpecificationPage,
            DisbursementsPage,
            ActivityPage
        }

        private RecofaSalaryRequest _salaryRequest;
        private decimal _totalDisbursementAmount;

        /// <summary>
        /// Lists and cursor indexes copied at the start of each period; they persist between calls
        /// so a continuation page resumes at the employee that did not fit.
        /// </summary>
        private IList<Employee> _lawyers;
        private IList<Employee> _insolvencyEmployees;
        private int _nextLawyer;
        private int _nextInsolvencyEmployee;
        private Period _currentPeriod;
        /// <summary>
        /// Running sum of the period's excl. VAT salaries, added to only for employee blocks that
        /// fit on the page.
        /// </summary>
        private decimal _currentPeriodSalary;

        private InsolvencyActivitiesSpecification _specificationBuilder;

        // Column that receives the continuation text when the totals table is full
        private int _colDescription;

        /// <summary>
        /// Must run after SalaryRequest is set, because the specification builder is built from its
        /// Activities. Clearing _currentPeriod makes GetNextPeriod start again at the first period.
        /// </summary>
        public override void BeforePrint(Dictionary<string, string> bodyProperties)
        {
            base.BeforePrint(bodyProperties);
            SetBodyProperties(bodyProperties);
            _pageType = PageEnumeration.FirstPage;
            _currentPeriod = null;
            _totalDisbursementAmount = 0;
            _specificationBuilder = new InsolvencyActivitiesSpecification(this._cmyPageHeadHeight,
                                                                          _salaryRequest.Activities, this._styles,
                                                                          this);
        }

        public RecofaSalaryRequest SalaryRequest
        {
            get { return _salaryRequest; }
            // Also registers variable definitions built from the request, so other printed parts
            // can use its values.
            set
            {
                _salaryRequest = value;
                AddVariableDefinition(new RecofaSalaryRequestVariables(_salaryRequest));
            }
        }


        /// <summary>
        /// Returns true while more pages follow; result holds the objects for the current page. For
        /// two periods with disbursements and activities, the calls go: empty first page, period 1
        /// totals, period 2 totals, disbursements, then activity pages until the builder returns
        /// false.
        /// </summary>
        public override bool CreatePageContent(out ICollection<PrintableObject> result)
        {
            result = new List<PrintableObject>();

            if (_pageType == PageEnumeration.FirstPage)
            {
                _pageType = PageEnumeration.FirstSpecificationPage;
                return true;
            }
            
            if (_pageType == PageEnumeration.DisbursementsPage)
            {
                result.Add(CreateDisbursementsTable());
                _pageType = PageEnumeration.ActivityPage;
                // Only leads to activity pages when there are activities; otherwise printing stops
                // after the disbursements.
                return _salaryRequest.Activities.Count > 0;
            }

            if (_pageType == PageEnumeration.ActivityPage)
            {
                // Stays in this state; the builder tracks its own progress and its return value
                // ends the document.
                return _specificationBuilder.CreateSpecificationPage(out result);
            }

            if (_pageType == PageEnumeration.FirstSpecificationPage)
            {
                _currentPeriodSalary = 0;
                _currentPeriod = GetNextPeriod();
                // No period starts after the previous one, so nothing more is printed.
                if (_currentPeriod == null)
                {
                    return false;
                }
            }

            var tableTotals = new PrintableTable();

            tableTotals.CmyTop = _cmyPageHeadHeight;
            tableTotals.CmxLeft = _cmxLeft;
            // The three columns match AddRow's layout of name, colon and value.
            tableTotals.AddColumn(8.5f);
            tableTotals.AddColumn(0.5f);
            tableTotals.AddColumn(7f);

            if (_pageType == PageEnumeration.FirstSpecificationPage)
            {
                CreatePeriodTable(_currentPeriod, tableTotals);
            }

            // Runs only on a period's first page. The curator block is added before the cursors
            // reset, and its return value is not checked.
            if (_pageType == PageEnumeration.FirstSpecificationPage)
            {
                // Add curator to totals table
                AddEmployeeToTotalsTable(_salaryRequest.Case.Employee, _currentPeriod,
                                         ref tableTotals,
                                         ref this._currentPeriodSalary);

                // Add lawyers to totals table
                _lawyers = new List<Employee>(_salaryRequest.Lawyers);
                _insolvencyEmployees = new List<Employee>(_salaryRequest.InsolvencyEmployees);
                _nextLawyer = 0;

                // Add insolvencyEmployees to totals table
                _nextInsolvencyEmployee = 0;
            }

            // On a continuation page the cursors are not reset, so the loop retries the employee
            // whose block overflowed. The index is only advanced after a block fits.
            while (_nextLawyer < _lawyers.Count)
            {
                if (!AddEmployeeToTotalsTable(_lawyers[_nextLawyer], _currentPeriod, ref tableTotals,
                                              ref this._currentPeriodSalary))
                {
                    // AddEmployeeToTotalsTable has already rolled tableTotals back and added the
                    // continuation row, so this partial table is emitted as is.
                    _pageType = PageEnumeration.ContinuingSpecificationPage;

                    result.Add(tableTotals);

                    return true;
                }

                _nextLawyer++;
            }

            while (_nextInsolvencyEmployee < _insolvencyEmployees.Count)
            {
                if (!AddEmployeeToTotalsTable(_insolvencyEmployees[_nextInsolvencyEmployee], _currentPeriod,
                                              ref tableTotals,
                                              ref this._currentPeriodSalary))
                {
                    _pageType = PageEnumeration.ContinuingSpecificationPage;

                    result.Add(tableTotals);

                    return true;
                }

                _nextInsolvencyEmployee++;
            }

            tableTotals.AddEmptyRow();
            tableTotals.AddEmptyRow();
            AddRow(tableTotals, "totaal voorschot exclusief btw",
                   NorlaniaToStringConverter.MoneyToPrintableString(_currentPeriodSalary),
                   true);

            // The VAT rate is taken at the period start. For example, 1000 excl. VAT with a
            // returned rate of 0.21 prints as 1210.
            AddRow(tableTotals, "totaal voorschot inclusief btw",
                   NorlaniaToStringConverter.MoneyToPrintableString(
                       _currentPeriodSalary*(1 + Vat.GetDefaultRate(_currentPeriod.StartDate))));

            result.Add(tableTotals);

            // Compares by reference against the request's last period, so the Period instances
            // must come from the same collection.
            if (_currentPeriod == GetLastPeriod())
            {
                // Disbursements come before activities.
                if (_salaryRequest.Disbursements.Count > 0)
                {
                    _pageType = PageEnumeration.DisbursementsPage;
                    return true;
                }
                if (_salaryRequest.Activities.Count > 0)
                {
                    _pageType = PageEnumeration.ActivityPage;
                    return true;
                }
                return false;
            }

            // Not the last period, so there are more periods that need to be reported.
            _pageType = PageEnumeration.FirstSpecificationPage;
            return true;
        }

        /// <summary>
        /// Takes the first period that starts strictly after the current one ends. For example,
        /// after a period ending 31 March, the next one found is the first that starts 1 April or
        /// later. Returns null when none remains.
        /// </summary>
        private Period GetNextPeriod()
        {
            if (_currentPeriod == null)
            {
                return _salaryRequest.Periods.First();
            }

            return _salaryRequest.Periods.Where(period => period.StartDate > _currentPeriod.EndDate).FirstOrDefault();
        }

        private Period GetLastPeriod()
        {
            return _salaryRequest.Periods.LastOrDefault();
        }

        /// <summary>
        /// Appends one employee block and returns false when the table no longer fits. In that case
        /// table is swapped through ref for the pre-block clone plus a continuation row.
        /// </summary>
        private bool AddEmployeeToTotalsTable(Employee employee, Period period,
                                              ref PrintableTable table, ref decimal salaryPeriod)
        {
            // Caps the employee's experience factor at the curator's for the period start. For
            // example, a curator at 1.0 and a lawyer at 1.2 gives 1.0 for the lawyer.
            var curatorExperienceFactor = _salaryRequest.Case.Employee.CalculateExperienceFactor(period.StartDate);
            var employeeExperienceFactor = employee.CalculateExperienceFactor(period.StartDate);
            if (employeeExperienceFactor > curatorExperienceFactor)
            {
                employeeExperienceFactor = curatorExperienceFactor;
            }
            
            var groupTotals = _salaryRequest.GetPeriodTotals(employee.Id, employeeExperienceFactor, period);

            var minutes = groupTotals.Time;
            // Employees other than the curator who have no minutes are left out. The curator
            // always gets a block, even with zero time.
            if (minutes <= 0 && employee.Id != _salaryRequest.Case.EmployeeId)
            {
                // skip employee, and don't regard the table as full, and thus try the next employee
                return true;
            }
            
            // Snapshot taken before any rows are added so an overflowing block can be discarded
            // whole.
            var tableCopy = table.Clone();

            string name;
            if (employee.Id == _salaryRequest.Case.EmployeeId)
            {
                name = "curator";
            }
            else if (employee.IsFaillissementsmedewerker)
            {
                name = "medewerker";
            }
            else
            {
                name = "advocaat";
            }

            AddRow(table, name, employee.FullName);
            // Insolvency employees get no oath date row.
            if (!employee.IsFaillissementsmedewerker)
            {
                AddRow(table, "datum beëdiging", employee.DateFirstOath.ToLongDutchDate());
            }
            AddRow(table, "bestede uren volgens bijgevoegde urenregistratie",NorlaniaToStringConverter.MinutesToDigitalClock(minutes));
            // Always computed, but only printed for non-insolvency employees in periods starting
            // before 2019.
            decimal factor = RecofaTools.GecombineerdeFactor(employeeExperienceFactor, _salaryRequest.Boedelfactor);
            if (employee.IsFaillissementsmedewerker)
            {
                AddRow(table, "toepasselijke factor", NorlaniaToStringConverter.FormatFactor(employeeExperienceFactor));
            }
            else
            {
                AddRow(table, "ervaringsfactor", NorlaniaToStringConverter.FormatFactor(employeeExperienceFactor));
                if (period.StartDate.Year < 2019)
                {
                    AddRow(table, "gecombineerde factor", NorlaniaToStringConverter.FormatFactor(factor));
                }
            }
            AddRow(table, "gevraagd voorschot exclusief btw",
                   NorlaniaToStringConverter.MoneyToPrintableString(groupTotals.Salary));
            table.AddEmptyRow();

            // Compares the table's top plus its computed height against the fixed limit 4 + 22, in
            // the same units as CmyTop.
            if (table.CmyTop + table.CmyCalculateHeight(this._styles, this) > 4f + 22f)
            {
                // table is full, so return to last copy of the table consisting of just the titles
                table = tableCopy;

                // add last row
                var oldValues = new string[table.ColCount];
                oldValues[this._colDescription] = "vervolg op volgende pagina";
                table.AddRow(oldValues, string.Empty, PrintableTable.Border.Above);
                return false;
            }
           
            // Added only after the block is known to fit, so a block that moves to the next page
            // is counted once, on that page.
            salaryPeriod += groupTotals.Salary;
            return true;
        }

        /// <summary>
        /// Writes the period header rows into the table it is given. The boedelfactor row depends
        /// on the period's end year, while the employee factor row uses the start year.
        /// </summary>
        private void CreatePeriodTable(Period period, PrintableTable tablePeriod)
        {
            tablePeriod.AddEmptyRow();
            AddRow(tablePeriod, "begindatum voorschotverzoek",
                   period.StartDate.ToLongDutchDate());
            AddRow(tablePeriod, "einddatum voorschotverzoek",
                   period.EndDate.ToLongDutchDate());
            AddRow(tablePeriod, "basis uursalaris in voorschotperiode (excl. btw)",
                   NorlaniaToStringConverter.MoneyToPrintableString(
                       RecofaTools.GetBasicHourRate(period.StartDate.Year)));
            AddRow(tablePeriod, "gerealiseerd actief",
                   NorlaniaToStringConverter.MoneyToPrintableString(_salaryRequest.GerealiseerdActief));
            if (period.EndDate.Year < 2019)
            {
                AddRow(tablePeriod, "bijbehorende boedelfactor",
                       NorlaniaToStringConverter.FormatFactor(_salaryRequest.Boedelfactor));
            }
            tablePeriod.AddEmptyRow();
            
        }

        /// <summary>
        /// Lines are summed into _totalDisbursementAmount as they are added, so the total row must
        /// come after the loop.
        /// </summary>
        private PrintableTable CreateDisbursementsTable()
        {
            // create table with title on second page
            var tableDisbursements = new PrintableTable {CmyTop = _cmyPageHeadHeight + 2, CmxLeft = _cmxLeft};
            var header = new[] {"Datum", "Omschrijving", "Bedrag", "Btw"};
            tableDisbursements.AddColumn(2);
            tableDisbursements.AddColumn(10);
            tableDisbursements.AddColumn(2, TextAlignment.Right);
            tableDisbursements.AddColumn(2, TextAlignment.Right);
            tableDisbursements.AddRow(header, string.Empty, PrintableTable.Border.Below);

            var disbursements = _salaryRequest.Disbursements;
            foreach (var disbursement in disbursements)
            {
                AddDisbursementLine(tableDisbursements, disbursement);
            }

            AddDisbursementsTotalLine(tableDisbursements, "Totaal", string.Empty, true);

            return tableDisbursements;
        }

        private void AddDisbursementLine(PrintableTable table, Disbursement disbursement)
        {
            if (disbursement == null)
            {
                return;
            }

            var values = new string[table.ColCount];
            values[0] = NorlaniaToStringConverter.DateToString(disbursement.Date);
            values[1] = disbursement.Description;
            values[2] = NorlaniaToStringConverter.MoneyToPrintableString(disbursement.Amount);
            // The VAT cell stays empty when the percentage is zero or less.
            if (disbursement.VatPercentage > 0)
                values[3] = NorlaniaToStringConverter.PercentageToPrintableString(disbursement.VatPercentage);

            table.AddRow(values, "");

            // Null entries are skipped and not counted.
            _totalDisbursementAmount += disbursement.Amount;
        }

        /// <summary>
        /// The style argument is passed straight to AddRow, and the total shown is whatever has
        /// built up since BeforePrint.
        /// </summary>
        private void AddDisbursementsTotalLine(PrintableTable table, string description, string style, bool lineAbove)
        {
            var values = new string[table.ColCount];
            values[1] = description;
            values[2] = NorlaniaToStringConverter.MoneyToPrintableString(_totalDisbursementAmount);
            if (lineAbove)
                table.AddRow(values, style, PrintableTable.Border.Above);
            else
                table.AddRow(values, style, PrintableTable.Border.None);
        }

        /// <summary>
        /// Fills the first three cells as name, colon and value; any further columns stay null.
        /// </summary>
        private static void AddRow(PrintableTable table, string name, string value)
        {
            var values = new string[table.ColCount];
            values[0] = name;
            values[1] = ":";
            values[2] = value;
            table.AddRow(values, "");
        }

        /// <summary>
        /// Same layout, but with a null style and an optional border above, used for the period
        /// totals.
        /// </summary>
        private static void AddRow(PrintableTable table, string name, string value, bool lineAbove)
        {
            var values = new string[table.ColCount];
            values[0] = name;
            values[1] = ":";
            values[2] = value;
            if (lineAbove)
                table.AddRow(values, null, PrintableTable.Border.Above);
            else
                table.AddRow(values, null, PrintableTable.Border.None);
        }

        /// <summary>
        /// Reads from the salary request, so it needs SalaryRequest to be set.
        /// </summary>
        public override Guid SourceId
        {
            get { return _salaryRequest.Id; }
        }

        #region Tool to set optional parameters

        /// <summary>
        /// Only the "left" key is read; without it the margin stays at its current value.
        /// </summary>
        protected void SetBodyProperties(Dictionary<string, string> bodyProperties)
        {
            string s;
            if (bodyProperties.TryGetValue("left", out s))
                _cmxLeft = NorlaniaTypeConverter.ToFloat(s);
        }

        #endregion
    }
}
