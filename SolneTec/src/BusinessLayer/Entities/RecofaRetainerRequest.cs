using System;
using System.Xml.Serialization;
using Norlania.BusinessLogic;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.Printing;

namespace SolneTec.BusinessLayer.Entities
{
  public class RecofaRetainerRequest : RecofaRequest, IBusinessObject
  {
    private RecofaRetainerRequestData _data;
    
    private RecofaReport _firstReport;
    private RecofaReport _lastReport;

    protected override IRecofaRequestData Data
    {
      get { return _data; }
      set { _data = (RecofaRetainerRequestData)value; }
    }

    public RecofaRetainerRequest()
    {
      _data = RecofaRetainerRequestCrud.Instance.Create();
      _crud = RecofaRetainerRequestCrud.Instance;
    }

    public RecofaRetainerRequest(Guid id)
    {
      _data = RecofaRetainerRequestCrud.Instance.Read(id);
      _crud = RecofaRetainerRequestCrud.Instance;

      FillCache();
    }

    internal RecofaRetainerRequest(RecofaRetainerRequestData data)
    {
      _data = data;
      _crud = RecofaRetainerRequestCrud.Instance;

      FillCache();
    }

    public int FirstReportNumber
    {
      get { return _data.FirstReport.Value; }

      set
      {
        if (_data.FirstReport.Value == value)
          return;

        _data.FirstReport.Value = value;
        // Dates now come from a different report, so the cached totals must be recalculated as
        // well.
        _firstReport = null;
        _groupTotals = null;

        FillCache();
      }
    }

    public int LastReportNumber
    {
      get { return _data.LastReport.Value; }

      set
      {
        if (_data.LastReport.Value == value)
          return;

        _data.LastReport.Value = value;
        _lastReport = null;
        _groupTotals = null;

        FillCache();
      }
    }

    public RecofaReportList GetAllReports()
    {
      var filter = new RecofaReportFilter();
      filter.CaseId = CaseId;
      filter.FirstNumber = FirstReportNumber;
      filter.LastNumber = LastReportNumber;

      var reports = new RecofaReportList();
      reports.ReadList(filter);

      return reports;
    }

    public override DateTime BeginDate
    {
      get
      {
        // Check to see if reports are attached -> attached reports determine dates
        if (FirstReportNumber <= 0)
          return _data.BeginDate.Value;

        // Loaded lazily. The number setters clear this cache so that a changed report number loads
        // its own report; a report of another case than the request's is loaded again as well.
        if (_firstReport == null || _firstReport.CaseId != CaseId)
          _firstReport = new RecofaReport(CaseId, FirstReportNumber);

        return _firstReport.BeginDate;
      }

      set
      {
        _data.BeginDate.Value = value;
        _groupTotals = null;
      }
    }

    public override DateTime EndDate
    {
      get
      {
        // Check to see if reports are attached -> attached reports determine dates
        if (LastReportNumber <= 0)
          return _data.EndDate.Value;

        // A LastReportNumber of zero or below means no report is attached, so the stored end date
        // is used.
        if (_lastReport == null || _lastReport.CaseId != CaseId)
          _lastReport = new RecofaReport(CaseId, LastReportNumber);

        return _lastReport.EndDate;
      }

      set
      {
        _data.EndDate.Value = value;
        _groupTotals = null;
      }
    }

    /// <summary>
    /// Finds the latest end date, from yesterday backwards, whose request amount does not exceed
    /// maximumSum. Each probe assigns EndDate, so the amount is recalculated and this request keeps
    /// the date that is returned.
    /// </summary>
    public DateTime GetEndDateBySum(decimal maximumSum, bool inclVat)
    {
      decimal RequestAmount()
      {
        return (inclVat ? TotalAmount : TotalAmountExclVat);
      }

      // Start from the widest possible period. If even that amount stays under the cap, yesterday
      // is the answer and no search is needed.
      EndDate = DateTools.Yesterday;

      if (RequestAmount() < maximumSum)
        return EndDate;

      // use binary search to find the maximum date; resulting in O(2log(n)) loads
      var low = BeginDate;
      var high = EndDate;

      // Here the amount at high is above the cap. Each step keeps that true while halving the gap,
      // and the loop stops once at most two days remain.
      while (high.Subtract(low).Days > 2)
      {
        // Worked example: low is Jan 1 and high is Jan 31. That is 30 days, so range is 15 and the
        // first probe ends on Jan 16.
        var range = high.Subtract(low).Days / 2;
        var middle = low.AddDays(range);

        EndDate = middle;
        if (RequestAmount() > maximumSum)
          high = middle;
        else
          low = middle;
      }

      // Resume from high, which is over the cap, and step back one day at a time. This stops at
      // BeginDate even if the cap is never met.
      EndDate = high;

      // although the binary search should give an approximation, the final result might need some adjustment
      // to get it to work, we need to check if the end date we now have is correct, and if not increase the end date while the request amount is too high
      while (RequestAmount() > maximumSum && EndDate > BeginDate)
        EndDate = EndDate.AddDays(-1);

      return EndDate;

    }

    public override decimal ExtraHours
    {
      // Not applicable for Retainer Request, so no calculation or changing possible:
      get { return 0; }
      set { throw new NotImplementedException(); }
    }

    public override DocumentBody CreateDocumentBody()
    {
      return new InsolvencyRetainerFeeRequestBody() { RetainerRequest = this };
    }

    public override string TemplateFile
    {
      get { return $"VerzoekVoorschotOpSalaris{(Configuration.Instance.CourtAmsterdam ? "Amsterdam" : string.Empty)}.xml"; }
    }
  }
}
