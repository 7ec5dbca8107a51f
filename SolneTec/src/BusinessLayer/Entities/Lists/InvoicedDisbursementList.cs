/*
 * Gives a typed list of invoiced disbursements, loaded and saved through InvoicedDisbursementCrud,
 * with no added members.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class InvoicedDisbursementList : GenericEntityList<InvoicedDisbursement>
    {
        public InvoicedDisbursementList()
        {
            SetCrud(InvoicedDisbursementCrud.Instance);
        }
    }
}
