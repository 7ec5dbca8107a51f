/*
 * Lays out the printed body of a Recofa report. The first pages hold a summary of time per
 * tijdschrijfgroep, followed by one table per part that splits minutes by employee and group.
 * Later pages come from an InsolvencyActivitiesSpecification. BeforePrint must run first: it loads
 * the activities, orders the employees, builds the group lookup and lays out all first pages ahead
 * of time. CreatePageContent then returns those pages one per call before it hands over to the
 * specification builder. The table-building methods store column indices in fields that the
 * row-adding methods read back, so a table's columns must be set before its rows are added.
 */
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;

using System;
using System.Collections.Generic;
using System.Linq;

using SolneTec;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.VariableDefinitions;


namespace SolneTec.Printing
{
  public class InsolvencyRecofaReportBody : DocumentBody
  {
    /// <summary>
    /// Left edge in cm of every table and heading on the first pages; BeforePrint can replace it
    /// from the "left" body property before layout.
    /// </summary>
    private float _cmxLeft = 1.5f;

    private RecofaReport _report;

    /// <summary>
    /// Count of pages returned so far in this print run; reset to zero in BeforePrint and raised
    /// before each page.
    /// </summary>
    private int _page;
    private IList<PrintablePage> _firstPages;

    private IDictionary<Guid, Tijdschrijfgroep> _tijdschrijfgroepen;
    private IDictionary<Guid, Employee> _employees;
    private IEnumerable<Activity> _activities;
    private InsolvencyActivitiesSpecification _specificationBuilder;

    private int _colTotalGroupNumber;
    private int _colTotalGroupName;
    private int _colTotalPrevious;
    private int _colTotalPeriod;
    private int _colTotalNew;

    private int _colEmployeeName;

    /// <summary>
    /// Maps a group's Number to its column index in the part table being built; rewritten for each
    /// part by SetColumnsAndHeaderPartTable.
    /// </summary>
    private Dictionary<int, int> _colGroupTotal = new Dictionary<int, int>();
    private int _colTotal;

    public RecofaReport RecofaReport
    {
      get => _report;
      set
      {
        _report = value;
        if (_report == null)
          return;
        // Only a non-null report registers its report variables.
        AddVariableDefinition(new RecofaReportVariables(_report));
      }
    }

    public override void BeforePrint(Dictionary<string, string> bodyProperties)
    {
      base.BeforePrint(bodyProperties);
      _page = 0;
      // Bottom limit in cm for content on the first pages; a part whose table reaches it moves to
      // a new page.
      _cmyReportFootTop = 27;

      _activities = _report.Activities;

      // The curator is the case employee of the first activity; with no activities or no case this
      // is Guid.Empty, and no employee is sorted first on that ground.
      var curatorId = _activities.FirstOrDefault()?.Case?.EmployeeId ?? Guid.Empty;
      // Orders the curator first (false sorts before true), then employees with
      // IsFaillissementsmedewerker false, then by DateFirstOath, then by id as a tie-break.
      // Distinct keeps the first occurrence of each id, so this order carries into the employee
      // rows, and it also stops ToDictionary from throwing when one employee has several
      // activities.
      _employees = _activities
        .OrderBy(act => act.EmployeeId != curatorId)
        .ThenBy(act => act.Employee.IsFaillissementsmedewerker)
        .ThenBy(act => act.Employee.DateFirstOath)
        .ThenBy(act => act.EmployeeId)
        .Select(activity => activity.EmployeeId).Distinct()
        .Select(employeeId => new Employee(employeeId))
        .ToDictionary(employee => employee.Id);

      InitializeTijdschrijfgroepen();

      _specificationBuilder = new InsolvencyActivitiesSpecification(
        _cmyPageHeadHeight, _activities, _styles, this);

      if (bodyProperties.TryGetValue("left", out string propValue))
        _cmxLeft = NorlaniaTypeConverter.ToFloat(propValue);

      // Layout runs last so that every first-page object takes the final value of _cmxLeft.
      _firstPages = CreateFirstPages();
    }

    public override void AfterPrint()
    {
      base.AfterPrint();

      if (_tijdschrijfgroepen != null)
        _tijdschrijfgroepen = null;

      if (_activities != null)
        _activities = null;

      if (_employees != null)
        _employees = null;
    }


    public override bool CreatePageContent(out ICollection<PrintableObject> result)
    {
      _page++;

      // Precomputed pages are returned while they last; with two first pages, calls 1 and 2 return
      // them and call 3 asks the specification builder, whose return value decides whether more
      // pages follow.
      if (_page <= _firstPages.Count)
      {
        result = _firstPages[_page - 1].PrintableObjects;
        return true;
      }

      return _specificationBuilder.CreateSpecificationPage(out result);
    }

    class PrintablePage
    {
      public void Add(PrintableObject printableObject) => PrintableObjects.Add(printableObject);

      public void Add(IEnumerable<PrintableObject> printableObjects)
      {
        foreach (var po in printableObjects)
          PrintableObjects.Add(po);
      }

      /// <summary>
      /// Every object moves up by the same amount, so a block keeps its inner spacing when it is
      /// placed at the top of a new page.
      /// </summary>
      public void MoveUp(float cmyOffset)
      {
        foreach (var printableObject in PrintableObjects)
          printableObject.CmyTop -= cmyOffset;
      }

      public ICollection<PrintableObject> PrintableObjects = new List<PrintableObject>();
    }

    public override Guid SourceId => _report.Id;

    private IList<PrintablePage> CreateFirstPages()
    {
      IList<PrintablePage> result = new List<PrintablePage>();

      var page = new PrintablePage();

      var table = new PrintableTable
      {
        CmyTop = _cmyReportHeadHeight,
        CmxLeft = _cmxLeft
      };

      _colTotalGroupNumber = table.AddColumn(1);
      _colTotalGroupName = table.AddColumn(9.5f);
      _colTotalPrevious = table.AddColumn(2.5f, TextAlignment.Center);
      _colTotalPeriod = table.AddColumn(2.5f, TextAlignment.Center);
      _colTotalNew = table.AddColumn(2.5f, TextAlignment.Center);

      var headRow = new string[table.ColCount];
      headRow[_colTotalGroupName] = "Tijdschrijfgroep";
      headRow[_colTotalPrevious] = "Vorig totaal";
      headRow[_colTotalPeriod] = "Periode totaal";
      headRow[_colTotalNew] = "Nieuw totaal";

      table.AddRow(headRow, string.Empty, PrintableTable.Border.Below);

      var totals = _report.Tijdschrijfgroepen;
      var grandTotalPrevious = 0;
      var grandTotalThisPeriod = 0;
      // Each key in _tijdschrijfgroepen comes from _report.Tijdschrijfgroepen, so the lookup in
      // totals always finds an entry.
      foreach (var group in _tijdschrijfgroepen.Values.OrderBy(group => group))
      {
        var tot = totals[group.Id];

        AddRowToGroupTotalsTable(table, group.Abbreviation, group.Name, tot.TotalPreviousReport, tot.TotalThisPeriod);

        grandTotalPrevious += tot.TotalPreviousReport;
        grandTotalThisPeriod += tot.TotalThisPeriod;
      }

      var totaalRow = new string[table.ColCount];
      totaalRow[_colTotalGroupName] = "Totaal";
      totaalRow[_colTotalPrevious] = grandTotalPrevious.MinutesToDigitalClock();
      totaalRow[_colTotalPeriod] = grandTotalThisPeriod.MinutesToDigitalClock();
      // New total is previous plus period; 90 and 45 minutes give 135 minutes.
      totaalRow[_colTotalNew] = (grandTotalPrevious + grandTotalThisPeriod).MinutesToDigitalClock();

      table.AddRow(totaalRow, string.Empty, PrintableTable.Border.Dubbletop);

      page.Add(table);

      // The part tables start 1 cm below the summary table.
      var y = _cmyReportHeadHeight +
        table.CmyCalculateHeight(_styles, this) + 1;

      // Only groups that have activities are shown, one table per Part value, with groups kept in
      // sorted order inside each part. An activity whose group id is not a key of the report's
      // totals makes the dictionary lookup throw.
      foreach (var part in _activities
        .Select(activity => activity.TijdschrijfgroepId).Distinct()
        .Select(tijdschrijfgroepId => _tijdschrijfgroepen[tijdschrijfgroepId])
        .OrderBy(group => group).GroupBy(group => group.Part))
      {
        var tmp = new PrintablePage();
        var oldY = y;

        // Part 0 gets no heading; higher parts get "Deel:" with a Roman numeral.
        if (part.Key > 0)
        {
          var parttext = new PrintableText
          {
            CmxLeft = _cmxLeft,
            CmyTop = y,
            Text = Internationalization.I.T("Deel: {0}", part.Key.ToRomanNumber())
          };

          tmp.Add(parttext);
          y += parttext.CmyCalculateHeight(_styles, this);
        }

        var tableTotalPerEmployee = new PrintableTable
        {
          CmyTop = y,
          CmxLeft = _cmxLeft
        };

        SetColumnsAndHeaderPartTable(tableTotalPerEmployee, part);
        AddEmployeeRowsToPartTable(tableTotalPerEmployee, part, part.Key);
        AddTotalsLineToPartTable(tableTotalPerEmployee, part, part.Key);

        tmp.Add(tableTotalPerEmployee);

        var yPart = tableTotalPerEmployee.CmyCalculateHeight(_styles, this);
        // CmyTop already lies below any heading, so the heading and its table either fit on the
        // current page together or move together.
        if ((tableTotalPerEmployee.CmyTop + yPart) < _cmyReportFootTop)
        {
          y += yPart + 1.0f;
          page.Add(tmp.PrintableObjects);
          continue;
        }
        result.Add(page);
        page = new PrintablePage();
        // The block moves up by oldY minus the page head height, so its first object starts at the
        // page head; with oldY 12 and head height 3, a heading at 12 moves to 3 and a table at
        // 12.5 moves to 3.5. MoveUp also changes the table's CmyTop, so y carries on below its new
        // position.
        var offset = oldY - _cmyPageHeadHeight;
        tmp.MoveUp(offset);
        page.Add(tmp.PrintableObjects);
        y = tableTotalPerEmployee.CmyTop + yPart + 1.0f;
      }
      // The page being filled is always added, so the list holds at least one page, and the first
      // one carries the summary table.
      result.Add(page);

      return result;
    }

    private void AddRowToGroupTotalsTable(PrintableTable table, string abbreviation, string description, int previousTotal, int periodTotal)
    {
      var totaalRow = new string[table.ColCount];
      totaalRow[_colTotalGroupNumber] = abbreviation;
      totaalRow[_colTotalGroupName] = description;
      totaalRow[_colTotalPrevious] = previousTotal.MinutesToDigitalClock();
      totaalRow[_colTotalPeriod] = periodTotal.MinutesToDigitalClock();
      totaalRow[_colTotalNew] = (previousTotal + periodTotal).MinutesToDigitalClock();

      table.AddRow(totaalRow, "");
    }

    private void InitializeTijdschrijfgroepen()
    {
      _tijdschrijfgroepen = new Dictionary<Guid, Tijdschrijfgroep>();

      foreach (var tijdschrijfgroepId in _report.Tijdschrijfgroepen.Keys)
      {
        // An empty id gets a placeholder group numbered 0 named "Ongespecificeerd"; every other id
        // loads its group through the Tijdschrijfgroep constructor.
        if (tijdschrijfgroepId == Guid.Empty)
          _tijdschrijfgroepen.Add(Guid.Empty, new Tijdschrijfgroep
            { Id = Guid.Empty, Number = 0, Name = "Ongespecificeerd" });
        else
        {
          var tijdschrijfgroep = new Tijdschrijfgroep(tijdschrijfgroepId);
          _tijdschrijfgroepen.Add(tijdschrijfgroepId, tijdschrijfgroep);
        }
      }
    }

    private void SetColumnsAndHeaderPartTable(PrintableTable table,
      IEnumerable<Tijdschrijfgroep> tijdschrijfgroepen)
    {
      _colEmployeeName = table.AddColumn(4.1f);

      // Header cells are keyed by column index and flattened through Values in insertion order,
      // which is the order the columns are added.
      var headRow = new Dictionary<int, string>
      {
        [_colEmployeeName] = Internationalization.I.T("Medewerker")
      };

      foreach (var group in tijdschrijfgroepen)
      {
        var part = group.Number;
        _colGroupTotal[part] = table.AddColumn(1.25f, TextAlignment.Center);
        headRow[_colGroupTotal[part]] = group.Abbreviation;
      }

      _colTotal = table.AddColumn(1.4f, TextAlignment.Center);
      headRow[_colTotal] = Internationalization.I.T("Totaal");

      table.AddRow(headRow.Values.ToArray(), string.Empty, PrintableTable.Border.Below);

      // Column 0 is the employee column and ColCount minus 2 is the number of group columns, so
      // the table is 16.6 + 1.4 = 18 cm wide, the same as the summary table; with 3 groups the
      // name column gets 16.6 - 3.75 = 12.85 cm.
      table.SetColumnWidth(0, 16.6f - ((table.ColCount - 2) * 1.25f));
    }

    private void AddTotalsLineToPartTable(
      PrintableTable table,
      IEnumerable<Tijdschrijfgroep> tijdschrijfgroepen,
      int part)
    {
      var totaalRow = new Dictionary<int, string>
      {
        [_colEmployeeName] = Internationalization.I.T("Periode totalen")
      };

      var total = 0;
      foreach (var group in tijdschrijfgroepen)
      {
        var groupNo = group.Number;
        var colNo = _colGroupTotal[groupNo];

        // Adds up the minutes of every employee in this group; a zero sum leaves the cell blank,
        // while the row total is always printed.
        var minutes = _activities.Where(activity => activity.TijdschrijfgroepId == group.Id).Sum(activity => activity.Duration);

        totaalRow[colNo] = minutes == 0 ? string.Empty : minutes.MinutesToDigitalClock();
        total += minutes;
      }

      totaalRow[_colTotal] = total.MinutesToDigitalClock();

      table.AddRow(totaalRow.Values.ToArray(), string.Empty, PrintableTable.Border.Dubbletop);
    }

    private void AddEmployeeRowsToPartTable(PrintableTable tableTotalPerEmployee,
      IEnumerable<Tijdschrijfgroep> tijdschrijfgroepen,
      int part)
    {
      // Every employee gets a row in every part even without minutes there, and the total cell
      // then shows zero formatted as a clock value.
      foreach (var employee in _employees.Values)
      {
        var totaalRow = new string[tableTotalPerEmployee.ColCount];

        if (_colEmployeeName >= 0)
          totaalRow[_colEmployeeName] = employee.FullName;

        var total = 0;
        foreach (var group in tijdschrijfgroepen)
        {
          var groupNo = group.Number;
          var colNo = _colGroupTotal[groupNo];

          var employeeId = employee.Id;
          // Adds up this employee's durations in this group; activities of 30 and 45 minutes give
          // 75 minutes in the cell.
          var minutes = _activities.Where(activity =>
            activity.EmployeeId == employeeId && activity.TijdschrijfgroepId == group.Id).Sum(activity => activity.Duration);

          totaalRow[colNo] = minutes == 0 ? string.Empty : minutes.MinutesToDigitalClock();
          total += minutes;
        }

        totaalRow[_colTotal] = total.MinutesToDigitalClock();

        tableTotalPerEmployee.AddRow(totaalRow, "");
      }
    }
  }
}
