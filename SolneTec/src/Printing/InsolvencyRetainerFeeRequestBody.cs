/*
 * Lays out a multi-page retainer fee request for an insolvency case as printable tables, driven by
 * a page-type state machine in CreatePageContent. BeforePrint must run first: it applies body
 * properties, resets the state and builds the activities specification helper from
 * RetainerRequest, so RetainerRequest has to be set beforehand. Each period's page lists its dates
 * and rates, then a block per employee with hours, factor and requested amount, then the period
 * totals with and without VAT. When an employee block would overflow, the page ends and the next
 * call resumes from stored list indices. An optional disbursements page and the activity
 * specification pages follow the last period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using Norlania.Library.Converters;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.VariableDefinitions;
using Internationalization;

namespace SolneTec.Printing {


    public class InsolvencyRetainerFeeRequestBody : DocumentBody {

        /// <summary>
        /// Stages of the page state machine; CreatePageContent reads the current stage and sets the
        /// one used by the next call.
        /// </summary>
        private enum PageEnumeration {
            FirstPage,
            FirstSpecificationPage,
            ContinuingSpecificationPage,
            DisbursementsPage,
            ActivityPage
        };

        /// <summary>
        /// Left edge of every table; SetBodyProperties replaces the default 2.5 with the "left"
        /// body property when it is present.
        /// </summary>
        private float _cmxLeft = 2.5f;

        private PageEnumeration _pageType;
        private RecofaRetainerRequest _retainerRequest;

        /// <summary>
        /// Running sum filled by AddDisbursementLine and printed by AddDisbursementsTotalLine;
        /// BeforePrint resets it to zero so a reprint starts over.
        /// </summary>
        private decimal _totalDisbursementAmount;

        /// <summary>
        /// Copies of the request's employee lists, kept across pages together with the cursors
        /// below so a period that spills over can resume.
        /// </summary>
        private IList<Employee> _lawyers;
        private IList<Employee> _insolvencyEmployees;

        /// <summary>
        /// Index of the next employee to print in each list; it stays on an employee that did not
        /// fit so that employee is retried on the next page.
        /// </summary>
        private int _nextLawyer;
        private int _nextInsolvencyEmployee;

        private Period _currentPeriod;
        /// <summary>
        /// Sum of the requested amounts (excl. VAT) of the employee blocks that fitted so far in
        /// the current period; reset when a new period starts.
        /// </summary>
        private decimal _currentPeriodSalary;

        private InsolvencyActivitiesSpecification _specificationBuilder;

        private int _colDescription;


        public override void BeforePrint(Dictionary<string, string> bodyProperties) {
            base.BeforePrint(bodyProperties);
            SetBodyProperties(bodyProperties);
            _pageType = PageEnumeration.FirstPage; 
            _currentPeriod = null;
            _totalDisbursementAmount = 0;
            // Created after the margin and state are set; it reads Activities from
            // RetainerRequest, so that property must already be assigned.
            _specificationBuilder = new InsolvencyActivitiesSpecification(_cmyPageHeadHeight, _retainerRequest.Activities, _styles, this);
        }

        public RecofaRetainerRequest RetainerRequest {
            get => _retainerRequest;
            set {
                _retainerRequest = value;
                // Registers the request's print variables each time the property is assigned.
                AddVariableDefinition(new RecofaRetainerRequestVariables(_retainerRequest));
            }
        }

        /// <summary>
        /// The return value tells the caller whether another page follows: it is false on the last
        /// page even when result holds content, and false with an empty result when no period is
        /// found.
        /// </summary>
        public override bool CreatePageContent(out ICollection<PrintableObject> result) {
            result = new List<PrintableObject>();
            if (_pageType == PageEnumeration.FirstPage) {
                // The first call yields an empty page and only moves the state on.
                _pageType = PageEnumeration.FirstSpecificationPage;
                return true;
            }

            if (_pageType == PageEnumeration.DisbursementsPage) {
                result.Add(CreateDisbursementsTable());
                _pageType = PageEnumeration.ActivityPage;
                // After the disbursements, more pages follow only if there are activities to
                // specify.
                return _retainerRequest.Activities.Count > 0;
            }

            if (_pageType == PageEnumeration.ActivityPage) {
                return _specificationBuilder.CreateSpecificationPage(out result);
            }

            if (_pageType == PageEnumeration.FirstSpecificationPage) {
                _currentPeriodSalary = 0;
                _currentPeriod = GetNextPeriod();
                // Only the first page of a period fetches a new period; continuation pages keep
                // _currentPeriod and _currentPeriodSalary.
                if (_currentPeriod == null) return false;
            }

            PrintableTable table = new PrintableTable() {
                CmyTop = this._cmyPageHeadHeight,
                CmxLeft = _cmxLeft
            };
            // Three columns matching AddRow: label (8.5), colon separator (0.5) and value (7).
            table.AddColumn(10f - 1.5f);
            table.AddColumn(0.5f);
            table.AddColumn(7f);

            if (_pageType == PageEnumeration.FirstSpecificationPage) {
                CreatePeriodTable(_currentPeriod, table);
            }


            if (_pageType == PageEnumeration.FirstSpecificationPage) {

                // The case's own employee is listed first; its return value is ignored, so this
                // block is never moved to a continuation page.
                AddEmployeeToTotalsTable(_retainerRequest.Case.Employee, _currentPeriod, ref table, ref _currentPeriodSalary);

                // The lists are copied and the cursors reset only at the start of a period;
                // continuation pages reuse them.
                _lawyers = new List<Employee>(_retainerRequest.Lawyers);
                _insolvencyEmployees = new List<Employee>(_retainerRequest.InsolvencyEmployees);
                _nextLawyer = 0;
                _nextInsolvencyEmployee = 0;
            }

            // On overflow the loop returns before incrementing, so the lawyer who did not fit
            // heads the next page.
            for (; _nextLawyer < _lawyers.Count; _nextLawyer++) {
                if (!AddEmployeeToTotalsTable(_lawyers[_nextLawyer], _currentPeriod, ref table, ref _currentPeriodSalary)) {
                    _pageType = PageEnumeration.ContinuingSpecificationPage;
                    result.Add(table);
                    return true;
                }
            }

            // Same resume logic as the lawyer loop; the cursor advances only after a block fits.
            while (_nextInsolvencyEmployee < _insolvencyEmployees.Count) {
                if (!AddEmployeeToTotalsTable(_insolvencyEmployees[_nextInsolvencyEmployee], _currentPeriod, ref table, ref _currentPeriodSalary)) {
                    _pageType = PageEnumeration.ContinuingSpecificationPage;
                    result.Add(table);
                    return true;
                }
                _nextInsolvencyEmployee++;
            }

            table.AddEmptyRow();
            table.AddEmptyRow();
            AddRow(table, I.T("totaal voorschot exclusief btw"), NorlaniaToStringConverter.MoneyToPrintableString(_currentPeriodSalary), true);
            // The VAT-inclusive total multiplies by one plus the default rate on the period's
            // start date; for example 1,000.00 at a rate of 0.21 prints as 1,210.00.
            AddRow(table, I.T("totaal voorschot inclusief btw"), NorlaniaToStringConverter.MoneyToPrintableString(_currentPeriodSalary * (1 + Vat.GetDefaultRate(_currentPeriod.StartDate))));
            result.Add(table);
            // After the last period, go on to disbursements if any, else to activities, else stop;
            // for any other period the next call starts the following period.
            if (_currentPeriod == GetLastPeriod()) {
                if (_retainerRequest.Disbursements.Count > 0) {
                    _pageType = PageEnumeration.DisbursementsPage;
                    return true;
                }

                if (_retainerRequest.Activities.Count > 0) {
                    _pageType = PageEnumeration.ActivityPage;
                    return true;
                }
                
                return false;
            }

            _pageType = PageEnumeration.FirstSpecificationPage;
            return true;
        }

        private Period GetNextPeriod() {
            // The first call takes the first period, so Periods must not be empty; later calls
            // take the first listed period starting after the current one ends, or null when none
            // does.
            if (this._currentPeriod == null) return _retainerRequest.Periods.First();
            return _retainerRequest.Periods.Where(period => period.StartDate > _currentPeriod.EndDate).FirstOrDefault();
        }

        private Period GetLastPeriod() {
            return _retainerRequest.Periods.LastOrDefault();
        }

        /// <summary>
        /// Appends one employee's block to table and adds its amount to salaryPeriod. It returns
        /// false when the block would overflow; table is then replaced by a copy taken before the
        /// block plus a continuation row, and salaryPeriod is left unchanged.
        /// </summary>
        private bool AddEmployeeToTotalsTable(Employee employee, Period period, ref PrintableTable table, ref decimal salaryPeriod) {
            // Determine work experience factor
            decimal workExperience = _retainerRequest.Case.Employee.CalculateExperienceFactor(period.StartDate);

            // The rate is capped at the case employee's own factor: with a case factor of 1.2 and
            // an employee factor of 1.5, rate becomes 1.2.
            decimal rate = employee.CalculateExperienceFactor(period.StartDate);
            if (rate > workExperience) rate = workExperience;

            RecofaRequest.GroupTotals totals = _retainerRequest.GetPeriodTotals(employee.Id, rate, period);
            int time = totals.Time;
            // Employees without time are skipped and count as fitted; the case employee is always
            // printed, even with zero time.
            if (time <= 0 && employee.Id != _retainerRequest.Case.EmployeeId) return true; // No period totals or (time & expenses == 0 and Lawyer)

            // Snapshot taken before the block so the whole block can be rolled back if it does not
            // fit.
            PrintableTable startTable = table.Clone();

            string functie;
            if (employee.Id == _retainerRequest.Case.EmployeeId) {
                functie = I.T("curator");
            }
            else if (employee.IsFaillissementsmedewerker) {
                functie = I.T("medewerker");
            }
            else {
                functie = I.T("advocaat");
            }

            AddRow(table, functie, employee.FullName);

            // The oath date row is printed for every employee except insolvency staff.
            if (!employee.IsFaillissementsmedewerker) {
                AddRow(table, I.T("datum beëdiging"), DateTools.ToLongDutchDate(employee.DateFirstOath, false));
            }

            AddRow(table, I.T("bestede uren volgens bijgevoegde urenregistratie"), NorlaniaToStringConverter.MinutesToDigitalClock(time));

            decimal combineren = RecofaTools.GecombineerdeFactor(rate, _retainerRequest.Boedelfactor);

            if (employee.IsFaillissementsmedewerker) {
                AddRow(table, I.T("toepasselijke factor"), NorlaniaToStringConverter.FormatFactor(rate));

            }
            else {
                AddRow(table, I.T("ervaringsfactor"), NorlaniaToStringConverter.FormatFactor(rate));
                // The combined factor row is shown only for periods that start before 2019.
                if (period.StartDate.Year < 2019) AddRow(table, I.T("gecombineerde factor"), NorlaniaToStringConverter.FormatFactor(combineren));

            }


            AddRow(table, I.T("gevraagd voorschot exclusief btw"), NorlaniaToStringConverter.MoneyToPrintableString(totals.Salary));
            table.AddEmptyRow();

            // check if new row fits
            if (table.CmyTop + table.CmyCalculateHeight(this._styles, this) > 26f) {
                // When the table's top plus its computed height exceeds 26, the block is dropped
                // by restoring the snapshot, and a bordered continuation row is added in column
                // _colDescription.
                table = startTable;
                string[] rijTotaal = new string[table.ColCount];
                rijTotaal[this._colDescription] = I.T("vervolg op volgende pagina");
                table.AddRow(rijTotaal, string.Empty, PrintableTable.Border.Above);
                return false;
            }

            // Only amounts of blocks that fit are summed, so the period total matches the printed
            // rows.
            salaryPeriod += totals.Salary;

            return true;
        }

        private void CreatePeriodTable(Period period, PrintableTable tablePeriod) {
            tablePeriod.AddEmptyRow();
            AddRow(tablePeriod, I.T("begindatum voorschotverzoek"), DateTools.ToLongDutchDate(period.StartDate, false));
            AddRow(tablePeriod, I.T("einddatum voorschotverzoek"), DateTools.ToLongDutchDate(period.EndDate, false));

            // Report reference: a range when first < last, a single report when both are equal and
            // not -1, and no row otherwise, for example when both are -1.
            if (_retainerRequest.FirstReportNumber < _retainerRequest.LastReportNumber) {

                AddRow(tablePeriod, I.T("betrekking op verslagen"), I.T("{0} t/m {1}", _retainerRequest.FirstReportNumber.ToString(), _retainerRequest.LastReportNumber.ToString()));
            }
            else if (_retainerRequest.FirstReportNumber != -1 && _retainerRequest.FirstReportNumber == _retainerRequest.LastReportNumber) {
                AddRow(tablePeriod, I.T("betrekking op verslag"), _retainerRequest.FirstReportNumber.ToString());
            }

            AddRow(tablePeriod, I.T("basis uursalaris in voorschotperiode (excl. btw)"), NorlaniaToStringConverter.MoneyToPrintableString(RecofaTools.GetBasicHourRate(period.StartDate.Year)));
            AddRow(tablePeriod, I.T("gerealiseerd actief"), NorlaniaToStringConverter.MoneyToPrintableString(_retainerRequest.GerealiseerdActief));

            // The boedelfactor row appears only when the period ends before 2019, while the
            // combined factor row tests the start year.
            if (period.EndDate.Year < 2019) AddRow(tablePeriod, I.T("bijbehorende boedelfactor"), NorlaniaToStringConverter.FormatFactor(_retainerRequest.Boedelfactor));
            tablePeriod.AddEmptyRow();
        }

        private PrintableTable CreateDisbursementsTable() {
            // Placed 2 units lower than the specification tables, with date, description, amount
            // and VAT columns.
            PrintableTable result = new PrintableTable() {
                CmyTop = this._cmyPageHeadHeight + 2f,
                CmxLeft = _cmxLeft
            };

            string[] headingValues = new string[] {
                I.T("Datum"),
                I.T(""),
                I.T("Bedrag"),
                I.T("Btw")
            };
            result.AddColumn(2f);
            result.AddColumn(10f);
            result.AddColumn(2f, TextAlignment.Right);
            result.AddColumn(2f, TextAlignment.Right);

            result.AddRow(headingValues, string.Empty, PrintableTable.Border.Below);

            foreach (Disbursement disbursement in _retainerRequest.Disbursements) {
                AddDisbursementLine(result, disbursement);
            }

            // The total row must come after all lines, because it prints the sum accumulated while
            // they were added.
            AddDisbursementsTotalLine(result, I.T("Totaal"), string.Empty, true);
            return result;
        }

        private void AddDisbursementLine(PrintableTable table, Disbursement disbursement) {
            // Null entries are skipped and add nothing to the total.
            if (disbursement == null) return;

            string[] rowValue = new string[table.ColCount];

            rowValue[0] = NorlaniaToStringConverter.DateToString(disbursement.Date);
            rowValue[1] = disbursement.Description;
            rowValue[2] = NorlaniaToStringConverter.MoneyToPrintableString(disbursement.Amount);
            // The VAT column stays blank when the percentage is zero or less.
            if (disbursement.VatPercentage > 0) {
                rowValue[3] = NorlaniaToStringConverter.PercentageToPrintableString(disbursement.VatPercentage);
            }
            table.AddRow(rowValue, string.Empty);

            _totalDisbursementAmount += disbursement.Amount;
        }

        private void AddDisbursementsTotalLine(PrintableTable table, string description, string style, bool lineAbove) {
            string[] rowValue = new string[table.ColCount];

            rowValue[1] = description;
            rowValue[2] = NorlaniaToStringConverter.MoneyToPrintableString(_totalDisbursementAmount);
            if (lineAbove) table.AddRow(rowValue, style, PrintableTable.Border.Above);
            else table.AddRow(rowValue, style);
        }

        /// <summary>
        /// Label, colon and value go into the first three columns; any further columns stay empty.
        /// </summary>
        private static void AddRow(PrintableTable table, string name, string value) {
            string[] rowValue = new string[table.ColCount];
            rowValue[0] = name;
            rowValue[1] = ":";
            rowValue[2] = value;

            table.AddRow(rowValue, string.Empty);
        }

        /// <summary>
        /// Same layout as the other overload, but with a null style and an optional border above.
        /// </summary>
        private static void AddRow(PrintableTable table, string name, string value, bool lineAbove) {
            string[] rowValue = new string[table.ColCount];
            rowValue[0] = name;
            rowValue[1] = ":";
            rowValue[2] = value;

            if (lineAbove) table.AddRow(rowValue, null, PrintableTable.Border.Above);
            else table.AddRow(rowValue, null);
        }

        // Overrides

        public override Guid SourceId {
            // Identifies the printed source by the retainer request's Id.
            get => _retainerRequest.Id;
        }

        protected void SetBodyProperties(Dictionary<string, string> bodyProperties) {
            // Only the "left" key is read; without it the default left margin stays.
            if (bodyProperties.TryGetValue("left", out string left)) {
                _cmxLeft = NorlaniaTypeConverter.ToFloat(left);
            }
        }
    }

}
