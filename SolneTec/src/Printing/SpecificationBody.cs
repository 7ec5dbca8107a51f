/*
 * Lays out the specification part of an invoice as printable tables: fee activities grouped by
 * case, an optional table of totals per employee, and disbursements grouped by case. BeforePrint
 * must run first. It zeroes the running totals, opens enumerators over the invoice's sorted
 * activities and disbursements, and turns each activity that has both a distance and a per-km cost
 * into an extra disbursement. CreateListPrintableObjects then walks those enumerators section by
 * section and fills the tables row by row. Whenever CheckTableHeight returns true after a row is
 * added, it closes the page with a subtotal and starts the next page with the carried-over
 * subtotal. The row helpers share the running totals and the column index fields, so every added
 * or removed row keeps the printed subtotals in step with the rows on the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;

using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.Printing
{
  /// <summary>
  /// Builds the specification page bodies and holds the state that the row and column helpers
  /// share. The constructor is protected, so GetBody or a subclass creates instances.
  /// </summary>
  public class SpecificationBody : InvoiceBody
  {
    /// <summary>
    /// BeforePrint opens these enumerators and CreateListPrintableObjects consumes them. The
    /// activity enumerator is rewound with Reset several times, for the travel scan, the employee
    /// totals and the employee list, so the sequence behind it must support Reset.
    /// </summary>
    protected IEnumerator<InvoicedActivity> _activities;
    protected IEnumerator<InvoicedDisbursement> _disbursements;

    /// <summary>
    /// The sections are processed in the order activities, totals per employee, disbursements,
    /// which is not the declaration order. CreateListPrintableObjects moves _currentSection forward
    /// as each section finishes.
    /// </summary>
    protected enum SpecificationSection
    {
      ActivitySection,
      DisbursementSection,
      TotalsPerEmployeeSection
    }

    protected SpecificationSection _currentSection;

    /// <summary>
    /// Distinct employee full names, rebuilt by every GetEmployeeList call.
    /// </summary>
    protected List<string> _listEmployeeFullNames;

    /// <summary>
    /// Running totals. The add-line helpers increase them and the remove-line helpers take the same
    /// amounts back, so after a section they equal the sum of its printed rows. The subtotal,
    /// carry-over and total lines print them.
    /// </summary>
    protected int _totalDuration;
    protected int _totalBillableTime;
    protected decimal _totalFeeAmount;
    protected decimal _totalDisbursementAmount;

    /// <summary>
    /// Column positions in the activity table, set by AddActivityColumns as each visible column is
    /// added. A column that was never added keeps -1, which lies outside every values array, so the
    /// SetValueIfInBound calls for it store nothing.
    /// </summary>
    protected int _actDateIndex = -1;
    protected int _actEmployeeCodeIndex = -1;
    protected int _actEmployeeIndex = -1;
    protected int _actDescriptionIndex = -1;
    protected int _actDurationIndex = -1;
    protected int _actHourRateIndex = -1;
    protected int _actYourPartIndex = -1;
    protected int _actFactorIndex = -1;
    protected int _actBillableTimeIndex = -1;
    protected int _actAmountIndex = -1;

    /// <summary>
    /// Column positions in the disbursement table. The VAT index stays -1 when the invoice has
    /// NoVat set.
    /// </summary>
    protected int _disbDateIndex = -1;
    protected int _disbDescriptionIndex = -1;
    protected int _disbAmountIndex = -1;
    protected int _disbVatIndex = -1;

    /// <summary>
    /// Column positions in the per-employee table. The name column is always added first and gets
    /// index 0, which the employee row and total helpers write to directly.
    /// </summary>
    protected int _emplNameIndex = -1;
    protected int _emplDurationIndex = -1;
    protected int _emplBillableTimeIndex = -1;
    protected int _emplRateIndex = -1;
    protected int _emplAmountIndex = -1;

    /// <summary>
    /// One printed row of the per-employee table. BillableTime stays 0 unless the grouping that
    /// fills it is chosen, which depends on whether the billable-time column exists.
    /// </summary>
    protected class EmployeeSalaryLine
    {
      public string EmployeeName;
      public int Duration;
      public int BillableTime;
      public decimal HourRate;
      public decimal Amount;
    }

    protected SpecificationBody() : base()
    { }

    /// <summary>
    /// Prepares a print run: it resets the section and totals, then adds travel-expense
    /// disbursements derived from the activities before both enumerators are handed to
    /// CreateListPrintableObjects.
    /// </summary>
    public override void BeforePrint(Dictionary<string, string> bodyProperties)
    {
      base.BeforePrint(bodyProperties);
      // Each print starts again from the activity section and from zero totals, so a repeated
      // print does not carry over figures from an earlier run.
      _currentSection = SpecificationSection.ActivitySection;

      _totalDuration = 0;
      _totalBillableTime = 0;
      _totalFeeAmount = decimal.Zero;
      _totalDisbursementAmount = decimal.Zero;

      // The page loops start a new case block whenever CaseId differs from the previous row, so
      // the activities of one case must be adjacent in this sequence to print as a single block.
      _activities = _invoice.InvoicedActivitiesSorted.GetEnumerator();
      _activities.Reset();

      // The travel disbursements are added to this collection before its enumerator is taken
      // below, so they print alongside the regular disbursements.
      var disbursements = _invoice.InvoicedDisbursementsSorted;
      while (_activities.MoveNext())
      {
        var item = _activities.Current;
        // A travel disbursement is created only when both the per-km cost and the distance are
        // non-zero. An activity with zero in either one adds nothing.
        if (item.TravelingCostPerKm != 0 && item.Distance != 0)
        {
          // The description keeps its bracketed [%t...%] tokens in the same form the column
          // headers pass to SubstituteVariables. The VAT rate is the default rate for the activity
          // date.
          var disbursement = new DummyInvoicedDisbursement
          {
            InvoiceId = item.InvoiceId,
            CaseId = item.CaseId,
            Date = item.Date,
            Amount = DisbursementLogic.CalculateTravelExpenses(item),
            Description = string.Format("[%t.+travelexpenses%] {0} [%t.kmat%] {1}, {2}", item.Distance.ToString(), GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(item.TravelingCostPerKm, this._invoice.Language), item.Destination),
            VatPercentage = Vat.GetDefaultRate(item.Date)
          };

          // The your-part note is appended only when the client's share is below 1. For example,
          // ClientFactor 0.5 appends the formatted percentage, and a factor of 1.0 or more appends
          // nothing.
          if (item.ClientFactor < 1.0m)
          {
            disbursement.Description += string.Format(" ([%t.+yourpart%]: {0})", NorlaniaToStringConverter.PercentageToPrintableString(item.ClientFactor));
          }

          disbursements.Add(disbursement);
          // AddDisbursementLine prints and totals AmountInvoiced, so the travel entry's invoiced
          // amount is set equal to its calculated Amount.
          disbursement.AmountInvoiced = disbursement.Amount;
        }
      }

      // Rewinds the enumerator so that CreateListPrintableObjects starts again at the first
      // activity after the travel scan.
      _activities.Reset();
      _disbursements = disbursements.GetEnumerator();
      _disbursements.Reset();
    }

    /// <summary>
    /// Fills _pageBodies with one collection of printable objects per page, moving through the
    /// activity, employee-total and disbursement sections in turn. It ends by exposing the pages
    /// through _enumeratorPageBodies.
    /// </summary>
    protected override void CreateListPrintableObjects()
    {
      _pageBodies = new List<ICollection<PrintableObject>>();
      // Vertical position in cm for the next table on the current page. The first page starts
      // below the report head, and each finished section adds its table height plus 1 so the next
      // table sits below it.
      float currentCmyTop = base._cmyReportHeadHeight;
      var pageBody = new System.Collections.ObjectModel.Collection<PrintableObject>();

      PrintableTable table;
      var currentCaseId = Guid.Empty;

      // ACTIVITIES
      if (_currentSection == SpecificationSection.ActivitySection)
      {
        // An invoice without activities prints no activity table and goes straight on to the
        // employee totals.
        if (_activities.MoveNext())
        {
          currentCaseId = _activities.Current.CaseId;

          table = new PrintableTable();
          pageBody.Add(table);

          AddActivityColumns(table, currentCmyTop);
          // The first case line and the first activity row are written without a height check, so
          // a new table always holds at least its header, a case line and one row.
          AddActivitiesCaseLine(table, _activities.Current.Case.Name);
          {
            AddActivityLine(table, _activities.Current);

            while (_activities.MoveNext())
            {
              // A case change adds three rows: a spacer, the case line and a trial spacer, so a
              // case name is not left alone at the foot of a page. If the trial does not fit, all
              // three come off, a subtotal closes the page and the case line moves to the next
              // page. Otherwise only the trial spacer is removed.
              if (_activities.Current.CaseId != currentCaseId)
              {
                table.AddEmptyRow();
                currentCaseId = _activities.Current.CaseId;
                AddActivitiesCaseLine(table, _activities.Current.Case.Name);

                table.AddEmptyRow();
                if (CheckTableHeight(table))
                {
                  table.RemoveRow();
                  table.RemoveRow();
                  table.RemoveRow();
                  AddActivitiesSubtotalLine(table); // Case-total line
                  _pageBodies.Add(pageBody);
                  // PrepareNextPage updates the position, page body and table through its ref
                  // arguments. The header row and the carry-over line that follow go into the
                  // table it returns.
                  PrepareNextPage(ref currentCmyTop, ref pageBody, ref table);
                  AddActivityColumns(table, currentCmyTop);
                  AddActivitiesTransportSubtotalLine(table);
                  table.AddEmptyRow();
                  AddActivitiesCaseLine(table, _activities.Current.Case.Name);
                }
                else
                {
                  table.RemoveRow();
                }
              }

              AddActivityLine(table, _activities.Current);

              // If the new row overflows, it is taken back together with its share of the totals,
              // so the subtotal closing the page leaves it out. It is then re-added, and counted
              // again, at the top of the next page.
              if (CheckTableHeight(table))
              {
                RemoveActivityLine(table, _activities.Current);
                AddActivitiesSubtotalLine(table); // Case-total line
                _pageBodies.Add(pageBody);
                PrepareNextPage(ref currentCmyTop, ref pageBody, ref table);
                AddActivityColumns(table, currentCmyTop);
                AddActivitiesTransportSubtotalLine(table);
                AddActivityLine(table, _activities.Current);
              }
            }
          }
          // Each activity's totals remain counted exactly once: every removal is matched by a
          // re-add. So the total line equals the sum over all activities.
          AddActivitiesTotalLine(table);

          currentCmyTop += table.CmyCalculateHeight(_styles, this) + 1;
        }
        // The section advances even when there were no activities.
        _currentSection = SpecificationSection.TotalsPerEmployeeSection;
      }

      // TOTALS PER EMPLOYEE
      if (_currentSection == SpecificationSection.TotalsPerEmployeeSection)
      {
        var acts = new List<InvoicedActivity>();
        // The loop above left the enumerator past the end, so it is rewound to collect every
        // activity into acts.
        _activities.Reset();
        // The employee table appears only when there is at least one activity and the setting is
        // on; it is off by default.
        if (_activities.MoveNext() && Configuration.Instance.GetSettingAsBoolean("SpecificationTotalsPerEmployeeVisible", false))
        {
          acts.Add(_activities.Current);
          table = new PrintableTable();
          pageBody.Add(table);

          AddTotalsPerEmployeeColumns(table, currentCmyTop);

          while (_activities.MoveNext())
          {
            acts.Add(_activities.Current);
          }

          // GetEmployeeList rewinds the enumerator again and returns the distinct full names in
          // order of first appearance.
          var employees = GetEmployeeList(_activities);
          bool firstEmployee = true;
          while (employees.MoveNext())
          {
            // Activities are matched on full name, so two employees with the same full name are
            // summed together.
            var emplActs = acts.Where(a => a.Employee.FullName == employees.Current);

            List<EmployeeSalaryLine> salaryLineList;

            // The indexes are compared with > 0 because the name column holds index 0. Any
            // positive index therefore means the column was added to this table.
            if (_emplBillableTimeIndex > 0)
            {
              // With a billable-time column, one line is made per distinct hour fee and client
              // factor. Factor is not part of the key, so activities that differ only in Factor
              // share a line. The rate shown is HourFee × ClientFactor, for example 200 × 0.5 =
              // 100.
              salaryLineList = emplActs.GroupBy(activity => new { activity.Employee.FullName, activity.HourFee, activity.ClientFactor }).Select(group => new EmployeeSalaryLine
              {
                EmployeeName = group.Key.FullName,
                Duration = group.Sum(act => act.Duration),
                BillableTime = group.Sum(act => act.BillableDuration),
                HourRate = group.Key.HourFee * group.Key.ClientFactor,
                Amount = group.Sum(act => act.Amount)
              }).ToList();
            }
            else if (_emplRateIndex > 0)
            {
              // With a rate column but no billable-time column, Factor joins the key and the rate
              // becomes HourFee × ClientFactor × Factor, for example 200 × 0.5 × 1.2 = 120.
              // BillableTime stays 0.
              salaryLineList = emplActs.GroupBy(activity => new { activity.Employee.FullName, activity.HourFee, activity.ClientFactor, activity.Factor }).Select(group => new EmployeeSalaryLine
              {
                EmployeeName = group.Key.FullName,
                Duration = group.Sum(act => act.Duration),
                HourRate = group.Key.HourFee * group.Key.ClientFactor * group.Key.Factor,
                Amount = group.Sum(act => act.Amount)
              }).ToList();
            }
            else
            {
              // With neither column, the employee gets a single line with summed duration and
              // amount and a rate of 0.
              salaryLineList = new List<EmployeeSalaryLine>();
              salaryLineList.Add(new EmployeeSalaryLine
              {
                EmployeeName = employees.Current,
                Duration = emplActs.Sum(act => act.Duration),
                HourRate = (decimal)0,
                Amount = emplActs.Sum(act => act.Amount)
              });
            }

            var firstEmployeeSalaryLine = true;
            foreach (var emplSalData in salaryLineList)
            {
              // Only the employee's first line carries the name; follow-on lines for other rates
              // leave the name cell empty.
              AddTotalsPerEmployeeLine(table, firstEmployeeSalaryLine ? employees.Current : string.Empty, emplSalData.Duration, emplSalData.BillableTime, emplSalData.HourRate, emplSalData.Amount);

              if (CheckTableHeight(table))
              {
                // Only the row is taken back. Employee rows do not change the running totals,
                // which still hold the activity section's figures for the total line.
                table.RemoveRow();

                // If the first row of the first employee does not fit, the table is removed from
                // the page being closed.
                if (firstEmployee && firstEmployeeSalaryLine)
                {
                  // This keeps the closed page from holding a table with only its header row.
                  pageBody.Remove(table);
                }

                _pageBodies.Add(pageBody);
                PrepareNextPage(ref currentCmyTop, ref pageBody, ref table);
                AddTotalsPerEmployeeColumns(table, currentCmyTop);
                // On the new page the row always shows the employee name, even for a follow-on
                // rate line, so the page does not start with a nameless row.
                AddTotalsPerEmployeeLine(table, employees.Current, emplSalData.Duration, emplSalData.BillableTime, emplSalData.HourRate, emplSalData.Amount);
              }

              firstEmployeeSalaryLine = false;
            }

            firstEmployee = false;
          }

          // The total line reuses the activity totals, so it matches the activity table's total
          // line.
          AddEmployeeTotalLine(table);

          currentCmyTop += table.CmyCalculateHeight(_styles, this) + 1;
        }
        // The section advances whether or not the employee table was printed.
        _currentSection = SpecificationSection.DisbursementSection;
      }

      // DISBURSEMENTS
      currentCaseId = Guid.Empty;
      // currentCaseId was reset to Guid.Empty just before this point, so the first disbursement
      // gets a case line unless its CaseId is itself empty.
      if (_currentSection == SpecificationSection.DisbursementSection && _disbursements.MoveNext())
      {
        table = new PrintableTable();
        pageBody.Add(table);

        AddDisbursementColumns(table, currentCmyTop);
        // The null check guards the case lookup; AddDisbursementLine also returns early on a null
        // entry.
        if (_disbursements.Current != null && _disbursements.Current.CaseId != currentCaseId)
        {
          currentCaseId = _disbursements.Current.CaseId;
          AddDisbursementsCaseLine(table, _disbursements.Current.Case.Name);
        }
        {
          AddDisbursementLine(table, _disbursements.Current);

          while (_disbursements.MoveNext())
          {
            // Works like the activity case change: a spacer, the case line and a trial spacer are
            // added. On overflow all three come off, a subtotal closes the page and the case line
            // moves to the next page; otherwise only the trial spacer is removed.
            if (_disbursements.Current.CaseId != currentCaseId)
            {
              table.AddEmptyRow();
              currentCaseId = _disbursements.Current.CaseId;
              AddDisbursementsCaseLine(table, _disbursements.Current.Case.Name);
              table.AddEmptyRow();

              if (CheckTableHeight(table))
              {
                table.RemoveRow();
                table.RemoveRow();
                table.RemoveRow();
                AddDisbursementsSubtotalLine(table);
                _pageBodies.Add(pageBody);
                PrepareNextPage(ref currentCmyTop, ref pageBody, ref table);
                AddDisbursementColumns(table, currentCmyTop);
                AddDisbursementsTransportSubtotalLine(table);
                table.AddEmptyRow();
                AddDisbursementsCaseLine(table, _disbursements.Current.Case.Name);
              }
              else
              {
                table.RemoveRow();
              }
            }

            AddDisbursementLine(table, _disbursements.Current);

            // If the new row overflows, it and its amount are taken back, the page closes with a
            // subtotal, and the row is re-added at the top of the next page.
            if (CheckTableHeight(table))
            {
              RemoveDisbursementLine(table, _disbursements.Current);
              AddDisbursementsSubtotalLine(table);
              _pageBodies.Add(pageBody);
              PrepareNextPage(ref currentCmyTop, ref pageBody, ref table);
              AddDisbursementColumns(table, currentCmyTop);
              AddDisbursementsTransportSubtotalLine(table);
              AddDisbursementLine(table, _disbursements.Current);
            }
          }
        }
        AddDisbursementsTotalLine(table);
      }

      // The page in progress is always added, even if no table was placed on it, so _pageBodies
      // holds at least one page body.
      _pageBodies.Add(pageBody);
      _enumeratorPageBodies = _pageBodies.GetEnumerator();
    }

    /// <summary>
    /// Sets up the per-employee table: the name column first, then the optional duration column
    /// and, when the invoice is not fixed-fee, billable time, rate and amount. On a fixed-fee
    /// invoice the visible rate and amount widths go into the name column instead, for example 10.0
    /// + 2.0 + 2.0 = 14.0 with the defaults, so the table keeps its width.
    /// </summary>
    protected void AddTotalsPerEmployeeColumns(PrintableTable table, float cmyTop)
    {
      table.CmyTop  = cmyTop;
      table.CmxLeft = base._cmxLeftMargin;

      var headers = new string[10];

      var fixedFeeInvoice = _invoice.IsFixedFeeInvoice;
      var showEmployeeRate = Configuration.Instance.GetSettingAsBoolean("SpecificationEmploeeRateVisible", true);
      var showEmployeeAmount = Configuration.Instance.GetSettingAsBoolean("SpecificationEmploeeAmountVisible", true);
      var widthEmployeeName = Configuration.Instance.GetSettingAsFloat("SpecificationEmploeeNameWidth", 10.0f);
      if (fixedFeeInvoice)
      {
        widthEmployeeName += showEmployeeRate ? Configuration.Instance.GetSettingAsFloat("SpecificationEmploeeRateWidth", 2.0f) : 0.0f;
        widthEmployeeName += showEmployeeAmount ?Configuration.Instance.GetSettingAsFloat("SpecificationEmploeeAmountWidth", 2.0f) : 0.0f;
      }
      _emplNameIndex = table.AddColumn(widthEmployeeName);
      headers[_emplNameIndex] = PrintableObject.SubstituteVariables("[%t.+lawyeremployee%]", this);

      if (Configuration.Instance.GetSettingAsBoolean("SpecificationEmploeeDurationVisible", true))
      {
        _emplDurationIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationEmploeeDurationWidth", 2.0f), TextAlignment.Center);
        headers[_emplDurationIndex] = PrintableObject.SubstituteVariables("[%t.+duration%]", this);
      }

      if (!fixedFeeInvoice)
      {
        if (Configuration.Instance.GetSettingAsBoolean("SpecificationEmploeeBillableTimeVisible", false))
        {
          _emplBillableTimeIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationEmploeeBillableTimeWidth", 2.0f), TextAlignment.Center);
          headers[_emplBillableTimeIndex] = PrintableObject.SubstituteVariables("[%t.+billabletime%]", this);
        }

        if (showEmployeeRate)
        {
          _emplRateIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationEmploeeRateWidth", 2.0f), TextAlignment.Center);
          headers[_emplRateIndex] = PrintableObject.SubstituteVariables("[%t.+hourrate%]", this);
        }

        if (showEmployeeAmount)
        {
          _emplAmountIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationEmploeeAmountWidth", 2.0f), TextAlignment.Center);
          headers[_emplAmountIndex] = PrintableObject.SubstituteVariables("[%t.+amount%]", this);
        }
      }

      // The header array is sized for ten entries; only the first ColCount entries become the
      // header row.
      string[] headerValues = new string[table.ColCount];
      for (int i = 0; i < table.ColCount; i++)
      {
        headerValues[i] = headers[i];
      }
      table.AddRow(headerValues, TABLE_HEAD_STYLE, PrintableTable.Border.Below);
    }

    /// <summary>
    /// Returns the first variant whose ConditionsOk check holds, testing GaltetiaSpecificationBody
    /// before InsideCaseSpecificationBody, and falls back to this class.
    /// </summary>
    public static InvoiceBody GetBody()
    {
      if (GaltetiaSpecificationBody.ConditionsOk())
      {
        return new GaltetiaSpecificationBody();
      }
      else if (InsideCaseSpecificationBody.ConditionsOk())
      {
        return new InsideCaseSpecificationBody();
      }
      else
      {
        return new SpecificationBody();
      }
    }

    /// <summary>
    /// Adds the activity columns in a fixed order: date, employee code, employee, description,
    /// duration, billable time, hour rate, your part, factor and amount. On a fixed-fee invoice the
    /// last five are not added; their visible widths go into the description column instead. With
    /// the defaults (billable time hidden) that gives 4.0 + 1.5 + 1.0 + 1.5 + 2.0 = 10.0.
    /// </summary>
    protected void AddActivityColumns(PrintableTable table, float cmyTop)
    {
      table.CmyTop = cmyTop;
      table.CmxLeft = base._cmxLeftMargin;

      // At most ten columns can be added, which matches the header array size.
      string[] headers = new string[10];

      var fixedFeeInvoice = _invoice.IsFixedFeeInvoice;
      var showYourPart = Configuration.Instance.GetSettingAsBoolean("SpecificationFeeYourPartVisible", true);
      var showFactor = Configuration.Instance.GetSettingAsBoolean("SpecificationFeeFactorVisible", true);
      var showBillableTime = Configuration.Instance.GetSettingAsBoolean("SpecificationFeeBillableTimeVisible", false);
      var showAmount = Configuration.Instance.GetSettingAsBoolean("SpecificationFeeAmountVisible", true);
      var showHourRate = Configuration.Instance.GetSettingAsBoolean("SpecificationFeeHourRateVisible", true);

      if (Configuration.Instance.GetSettingAsBoolean("SpecificationFeeDateVisible", true))
      {
        _actDateIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationFeeDateWidth", 2.0f));
        headers[_actDateIndex] = PrintableObject.SubstituteVariables("[%t.+date%]", this);
      }
      if (Configuration.Instance.GetSettingAsBoolean("SpecificationFeeEmployeeCodeVisible", false))
      {
        _actEmployeeCodeIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationFeeEmployeeCodeWidth", 1.5f));
        headers[_actEmployeeCodeIndex] = PrintableObject.SubstituteVariables("[%t.+employee%]", this);
      }
      if (Configuration.Instance.GetSettingAsBoolean("SpecificationFeeEmployeeVisible", true))
      {
        _actEmployeeIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationFeeEmployeeWidth", 4.0f));
        headers[_actEmployeeIndex] = PrintableObject.SubstituteVariables("[%t.+lawyeremployee%]", this);
      }
      var widthDescription = Configuration.Instance.GetSettingAsFloat("SpecificationFeeDescriptionWidth", 4.0f);
      if (fixedFeeInvoice)
      {
        widthDescription += showYourPart ? Configuration.Instance.GetSettingAsFloat("SpecificationFeeYourPartWidth", 1.5f) : 0.0f;
        widthDescription += showFactor ? Configuration.Instance.GetSettingAsFloat("SpecificationFeeFactorWidth", 1.0f) : 0.0f;
        widthDescription += showBillableTime ? Configuration.Instance.GetSettingAsFloat("SpecificationFeeBillableTimeWidth", 1.5f) : 0.0f;
        widthDescription += showAmount ? Configuration.Instance.GetSettingAsFloat("SpecificationFeeAmountWidth", 1.5f) : 0.0f;
        widthDescription += showHourRate ? Configuration.Instance.GetSettingAsFloat("SpecificationFeeHourRateWidth", 2.0f) : 0.0f;
      }

      _actDescriptionIndex = table.AddColumn(widthDescription);
      headers[_actDescriptionIndex] = PrintableObject.SubstituteVariables("[%t.+description%]", this);
      if (Configuration.Instance.GetSettingAsBoolean("SpecificationFeeDurationVisible", true))
      {
        _actDurationIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationFeeDurationWidth", 1.0f), TextAlignment.Center);
        headers[_actDurationIndex] = PrintableObject.SubstituteVariables("[%t.+duration%]", this);
      }
      if (!fixedFeeInvoice)
      {
        if (showBillableTime)
        {
          _actBillableTimeIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationFeeBillableTimeWidth", 1.5f), TextAlignment.Center);
          headers[_actBillableTimeIndex] = PrintableObject.SubstituteVariables("[%t.+billabletime%]", this);
        }
        if (showHourRate)
        {
          _actHourRateIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationFeeHourRateWidth", 2.0f), TextAlignment.Center);
          headers[_actHourRateIndex] = PrintableObject.SubstituteVariables("[%t.+hourrate%]", this);
        }
        if (showYourPart)
        {
          _actYourPartIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationFeeYourPartWidth", 1.5f), TextAlignment.Center);
          headers[_actYourPartIndex] = PrintableObject.SubstituteVariables("[%t.+yourpart%]", this);
        }
        if (showFactor)
        {
          _actFactorIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationFeeFactorWidth", 1.0f), TextAlignment.Center);
          headers[_actFactorIndex] = PrintableObject.SubstituteVariables("[%t.+factor%]", this);
        }
        if (showAmount)
        {
          _actAmountIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationFeeAmountWidth", 2.0f), TextAlignment.Center);
          headers[_actAmountIndex] = PrintableObject.SubstituteVariables("[%t.+amount%]", this);
        }
      }

      string[] headerValues = new string[table.ColCount];
      for (int i = 0; i < table.ColCount; i++)
      {
        headerValues[i] = headers[i];
      }
      table.AddRow(headerValues, TABLE_HEAD_STYLE, PrintableTable.Border.Below);
    }

    /// <summary>
    /// Writes one activity row, leaving hidden columns unset, and adds the activity to the running
    /// totals.
    /// </summary>
    protected void AddActivityLine(PrintableTable table, InvoicedActivity activity)
    {
      string[] values = new string[table.ColCount];

      StringTools.SetValueIfInBound(values, _actDateIndex, NorlaniaToStringConverter.DateToString(activity.Date));
      StringTools.SetValueIfInBound(values, _actEmployeeCodeIndex, activity.Employee.ShortName);
      StringTools.SetValueIfInBound(values, _actEmployeeIndex, activity.Employee.FullName);
      StringTools.SetValueIfInBound(values, _actDescriptionIndex, activity.Description);
      StringTools.SetValueIfInBound(values, _actDurationIndex, GlobalMethods.FormatDuration(activity.Duration));
      // The printed rate includes whatever factors have no column of their own. For example, with
      // HourFee 200, ClientFactor 0.5 and Factor 1.2, a hidden your-part column with the factor
      // column shown prints 100. With the your-part, factor and billable-time columns all hidden,
      // it prints 120.
      if (_actHourRateIndex >= 0)
      {
        var hourRate = activity.HourFee;
        if (_actYourPartIndex < 0)
        {
          hourRate *= activity.ClientFactor;
        }
        if (_actFactorIndex < 0 && _actBillableTimeIndex < 0)
        {
          hourRate *= activity.Factor;
        }
        StringTools.SetValueIfInBound(values, _actHourRateIndex, NorlaniaToStringConverter.MoneyToPrintableString(hourRate, _invoice.Language));
      }
      StringTools.SetValueIfInBound(values, _actYourPartIndex, NorlaniaToStringConverter.PercentageToPrintableString(activity.ClientFactor, _invoice.Language));
      // The factor is formatted with the money formatter, so it prints in the same number format
      // as amounts.
      StringTools.SetValueIfInBound(values, _actFactorIndex, NorlaniaToStringConverter.MoneyToPrintableString(activity.Factor, _invoice.Language));
      StringTools.SetValueIfInBound(values, _actBillableTimeIndex, GlobalMethods.FormatDuration(activity.BillableDuration));
      StringTools.SetValueIfInBound(values, _actAmountIndex, NorlaniaToStringConverter.MoneyToPrintableString(activity.Amount, _invoice.Language));

      // The totals grow with every row written here, so a caller that drops the row must use
      // RemoveActivityLine to keep them in step.
      _totalDuration += activity.Duration;
      _totalFeeAmount += activity.Amount;
      _totalBillableTime += activity.BillableDuration;
      table.AddRow(values);
    }

    /// <summary>
    /// Reverses AddActivityLine for the same activity. It removes the table's last row, so that row
    /// must be the one the activity added.
    /// </summary>
    protected void RemoveActivityLine(PrintableTable table, InvoicedActivity activity)
    {
      _totalDuration -= activity.Duration;
      _totalBillableTime -= activity.BillableDuration;
      _totalFeeAmount -= activity.Amount;
      table.RemoveRow();
    }

    /// <summary>
    /// The total and subtotal lines print the same running figures; only the label differs.
    /// </summary>
    protected void AddActivitiesTotalLine(PrintableTable table)
    {
      AddActivitiesSubtotalLine(table, PrintableObject.SubstituteVariables("[%t.+total%]", this), TOTAL_LINE_STYLE, true);
    }

    protected void AddActivitiesSubtotalLine(PrintableTable table)
    {
      AddActivitiesSubtotalLine(table, PrintableObject.SubstituteVariables("[%t.+subtotal%]", this), TOTAL_LINE_STYLE, true);
    }

    /// <summary>
    /// Adds nothing while the running duration is zero or less. Otherwise, when a duration or
    /// amount column exists, it prints the figures carried from earlier pages without a border and
    /// follows them with a spacer.
    /// </summary>
    protected void AddActivitiesTransportSubtotalLine(PrintableTable table)
    {
      if (_totalDuration <= 0) { return; }

      if (_actDurationIndex >= 0 || _actAmountIndex >= 0)
      {
        AddActivitiesSubtotalLine(table, PrintableObject.SubstituteVariables("[%t.+subtotalpreviouspage%]", this), null, false);
        table.AddEmptyRow();
      }
    }

    /// <summary>
    /// The description column is always added by AddActivityColumns, so its index is written
    /// directly without a bound check. "Case" names the row style.
    /// </summary>
    protected void AddActivitiesCaseLine(PrintableTable table, string caseName)
    {
      string[] values = new string[table.ColCount];

      values[_actDescriptionIndex] = caseName;
      table.AddRow(values, "Case");
    }

    /// <summary>
    /// Like the activity case line; AddDisbursementColumns always sets the description index.
    /// </summary>
    protected void AddDisbursementsCaseLine(PrintableTable table, string caseName)
    {
      var values = new string[table.ColCount];
      values[_disbDescriptionIndex] = caseName;
      table.AddRow(values, "Case");
    }

    /// <summary>
    /// When neither a duration nor an amount column exists, a bordered line still prints as a rule
    /// with no label, while an unbordered carry-over line is skipped.
    /// </summary>
    protected void AddActivitiesSubtotalLine(PrintableTable table, string description, string style, bool lineAbove)
    {
      if (_actDurationIndex < 0 && _actAmountIndex < 0)
      {
        if (lineAbove)
        {
          description = string.Empty;
        }
        else
        {
          return;
        }
      }

      string[] values = new string[table.ColCount];

      StringTools.SetValueIfInBound(values, _actDescriptionIndex, description);
      StringTools.SetValueIfInBound(values, _actDurationIndex, GlobalMethods.FormatDuration(_totalDuration));
      StringTools.SetValueIfInBound(values, _actBillableTimeIndex, GlobalMethods.FormatDuration(_totalBillableTime));
      StringTools.SetValueIfInBound(values, _actAmountIndex, NorlaniaToStringConverter.MoneyToPrintableString(_totalFeeAmount, _invoice.Language));
      table.AddRow(values, style, lineAbove ? PrintableTable.Border.Above : PrintableTable.Border.None);
    }

    /// <summary>
    /// The label goes into column 0, the name column. The rate column stays empty in the total
    /// line.
    /// </summary>
    protected void AddEmployeeTotalLine(PrintableTable table)
    {
      var values = new string[table.ColCount];

      StringTools.SetValueIfInBound(values, 0, PrintableObject.SubstituteVariables("[%t.+total%]", this));
      StringTools.SetValueIfInBound(values, _emplDurationIndex, GlobalMethods.FormatDuration(_totalDuration));
      StringTools.SetValueIfInBound(values, _emplBillableTimeIndex, GlobalMethods.FormatDuration(_totalBillableTime));
      StringTools.SetValueIfInBound(values, _emplAmountIndex, NorlaniaToStringConverter.MoneyToPrintableString(_totalFeeAmount, _invoice.Language));
      table.AddRow(values, TOTAL_LINE_STYLE, PrintableTable.Border.Above);
    }

    protected void AddDisbursementsTotalLine(PrintableTable table)
    {
      AddDisbursementsSubtotalLine(table, PrintableObject.SubstituteVariables("[%t.+total%]", this), TOTAL_LINE_STYLE, true);
    }

    protected void AddDisbursementsSubtotalLine(PrintableTable table)
    {
      AddDisbursementsSubtotalLine(table, PrintableObject.SubstituteVariables("[%t.+subtotal%]", this), TOTAL_LINE_STYLE, true);
    }

    /// <summary>
    /// The carry-over line and its spacer are added only once the running disbursement amount is
    /// non-zero.
    /// </summary>
    protected void AddDisbursementsTransportSubtotalLine(PrintableTable table)
    {
      if (_totalDisbursementAmount != decimal.Zero)
      {
        AddDisbursementsSubtotalLine(table, PrintableObject.SubstituteVariables("[%t.+subtotalpreviouspage%]", this), null, false);
        table.AddEmptyRow();
      }
    }

    /// <summary>
    /// Prints the label and the running disbursement amount, with a border above only when
    /// lineAbove is set.
    /// </summary>
    protected void AddDisbursementsSubtotalLine(PrintableTable table, string description, string style, bool lineAbove)
    {
      string[] values = new string[table.ColCount];

      StringTools.SetValueIfInBound(values, _disbDescriptionIndex, description);
      StringTools.SetValueIfInBound(values, _disbAmountIndex, NorlaniaToStringConverter.MoneyToPrintableString(_totalDisbursementAmount, _invoice.Language));
      if (lineAbove)
      {
        table.AddRow(values, style, PrintableTable.Border.Above);
      }
      else
      {
        table.AddRow(values, style, PrintableTable.Border.None);
      }
    }

    /// <summary>
    /// Always adds date, description and amount, plus a VAT column unless the invoice is NoVat, so
    /// at most four headers are needed.
    /// </summary>
    protected void AddDisbursementColumns(PrintableTable table, float cmyTop)
    {
      table.CmyTop = cmyTop;
      table.CmxLeft = base._cmxLeftMargin;

      string[] headers = new string[4];
      _disbDateIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationDisbursementDateWidth", 2.0f));
      headers[_disbDateIndex] = PrintableObject.SubstituteVariables("[%t.+date%]", this);

      _disbDescriptionIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationDisbursementDescriptionWidth", 4.0f));
      headers[_disbDescriptionIndex] = PrintableObject.SubstituteVariables("[%t.+description%]", this);

      _disbAmountIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationDisbursementAmountWidth", 2.0f), TextAlignment.Center);
      headers[_disbAmountIndex] = PrintableObject.SubstituteVariables("[%t.+amount%]", this);

      if (!_invoice.NoVat)
      {
        _disbVatIndex = table.AddColumn(Configuration.Instance.GetSettingAsFloat("SpecificationDisbursementVatWidth", 1.0f), TextAlignment.Center);
        headers[_disbVatIndex] = PrintableObject.SubstituteVariables("[%t.+vat%]", this);
      }

      string[] headerValues = new string[table.ColCount];
      for (int i = 0; i < table.ColCount; i++)
      {
        headerValues[i] = headers[i];
      }
      table.AddRow(headerValues, TABLE_HEAD_STYLE, PrintableTable.Border.Below);
    }

    /// <summary>
    /// A VAT rate of zero or less leaves the VAT cell blank. The amount added to the total is
    /// AmountInvoiced, not Amount.
    /// </summary>
    protected void AddDisbursementLine(PrintableTable table, InvoicedDisbursement disbursement)
    {
      if (disbursement == null) { return; }
      string[] values = new string[table.ColCount];

      StringTools.SetValueIfInBound(values, _disbDateIndex, NorlaniaToStringConverter.DateToString(disbursement.Date));
      StringTools.SetValueIfInBound(values, _disbDescriptionIndex, disbursement.Description);
      StringTools.SetValueIfInBound(values, _disbAmountIndex, NorlaniaToStringConverter.MoneyToPrintableString(disbursement.AmountInvoiced, _invoice.Language));
      if (disbursement.VatPercentage > decimal.Zero)
      {
        StringTools.SetValueIfInBound(values, _disbVatIndex, NorlaniaToStringConverter.PercentageToPrintableString(disbursement.VatPercentage, _invoice.Language));
      }

      table.AddRow(values);
      _totalDisbursementAmount += disbursement.AmountInvoiced;
    }

    /// <summary>
    /// Reverses AddDisbursementLine for the same disbursement and removes the table's last row,
    /// which must be that disbursement's row.
    /// </summary>
    protected void RemoveDisbursementLine(PrintableTable table, InvoicedDisbursement disbursement)
    {
      _totalDisbursementAmount -= disbursement.AmountInvoiced;
      table.RemoveRow();
    }

    /// <summary>
    /// Builds the row from PrintableTableCell objects rather than strings. The name goes into cell
    /// 0 and may be empty for an employee's follow-on lines.
    /// </summary>
    protected void AddTotalsPerEmployeeLine
    (PrintableTable table,
             string empFullName,
             int duration,
             int billableTime,
             decimal hourRate,
             decimal amount
    )
    {
      var values = new PrintableTableCell[table.ColCount];

      values[0] = new PrintableTableCell { Text = empFullName };
      StringTools.SetValueIfInBound(values, _emplDurationIndex, new PrintableTableCell { Text = GlobalMethods.FormatDuration(duration) });
      StringTools.SetValueIfInBound(values, _emplBillableTimeIndex, new PrintableTableCell { Text = GlobalMethods.FormatDuration(billableTime) });
      StringTools.SetValueIfInBound(values, _emplRateIndex, new PrintableTableCell { Text = NorlaniaToStringConverter.MoneyToPrintableString(hourRate, _invoice.Language) });
      StringTools.SetValueIfInBound(values, _emplAmountIndex, new PrintableTableCell { Text = NorlaniaToStringConverter.MoneyToPrintableString(amount, _invoice.Language) });
      table.AddRow(values);
    }

    /// <summary>
    /// Rewinds the given enumerator and collects each full name once, in order of first appearance.
    /// Each check is a linear Contains over the names found so far. The enumerator is left past the
    /// end, and the result replaces _listEmployeeFullNames.
    /// </summary>
    protected List<string>.Enumerator GetEmployeeList(IEnumerator<InvoicedActivity> activities)
    {
      _listEmployeeFullNames = new List<string>();
      activities.Reset();
      while (activities.MoveNext())
      {
        if (!_listEmployeeFullNames.Contains(activities.Current.Employee.FullName))
        {
          _listEmployeeFullNames.Add(activities.Current.Employee.FullName);
        }
      }
      return _listEmployeeFullNames.GetEnumerator();
    }
  }

}
