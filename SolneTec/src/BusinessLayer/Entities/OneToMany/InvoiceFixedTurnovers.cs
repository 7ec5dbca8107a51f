/*
 * Loads the FixedTurnoverData records of one invoice through FixedTurnoverCrud, using a
 * FixedTurnoverFilter narrowed to that invoice id.
 */
using System;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class InvoiceFixedTurnovers : GenericOneToMany<FixedTurnoverData>
    {
        /// <summary>
        /// Private, so every instance is created with an invoice id, a crud and a filter.
        /// </summary>
        private InvoiceFixedTurnovers()
        {
        }

        public InvoiceFixedTurnovers(Guid invoiceId)
        {
            _oneId = invoiceId;

            _crud = FixedTurnoverCrud.Instance;

            _filter = new FixedTurnoverFilter();
            ((FixedTurnoverFilter)_filter).InvoiceId = invoiceId;
        }
    }
}
