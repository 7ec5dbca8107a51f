/*
 * Holds the lines of one invoice. The lines are either read through InvoiceLineCrud with an
 * InvoiceLinesFilter on the invoice id, or seeded from a list the caller already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class InvoiceLines : GenericOneToMany<InvoiceLineData>
    {
        private InvoiceLines()
        {
        }

        public InvoiceLines(Guid invoiceId)
        {
            _oneId = invoiceId;

            _crud = InvoiceLineCrud.Instance;

            _filter = new DatabaseLayer.DataFilters.InvoiceLinesFilter();
            ((DatabaseLayer.DataFilters.InvoiceLinesFilter)_filter).InvoiceId = invoiceId;
        }

        /// <summary>
        /// Chains to the invoice-id constructor for the crud and filter, then fills _dataList and
        /// _statusList keyed by RecordInformation.Id, with each line marked DataStatus.None. Two
        /// lines with the same Id make Dictionary.Add throw ArgumentException.
        /// </summary>
        public InvoiceLines(Guid invoiceId, List<InvoiceLineData> dataList) : this(invoiceId)
        {
            _dataList = new Dictionary<Guid, InvoiceLineData>(dataList.Count);
            _statusList = new Dictionary<Guid, DataStatus>(dataList.Count);

            foreach (InvoiceLineData invoiceLineData in dataList)
            {
                _dataList.Add(invoiceLineData.RecordInformation.Id, invoiceLineData);
                _statusList.Add(invoiceLineData.RecordInformation.Id, DataStatus.None);
            }
        }
    }
}
