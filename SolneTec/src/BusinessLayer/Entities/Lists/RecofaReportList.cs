/*
 * Gives a typed list of Recofa reports backed by RecofaReportCrud. It adds a read of one case's
 * reports in report-number order.
 */
using System;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class RecofaReportList : GenericEntityList<RecofaReport>
    {
        public RecofaReportList()
        {
            SetCrud(RecofaReportCrud.Instance);
        }

        public void ReadByCaseId(Guid caseId)
        {
            RecofaReportFilter filter = new RecofaReportFilter();
            filter.CaseId = caseId;
            // The ordering comes from this filter flag, not from sorting in memory.
            filter.OrderByReportNumber = true;
            ReadList(filter);
        }
    }
}
