/*
 * Loads concept invoices through the invoice CRUD and can restrict the read to unpaid ones. For
 * selection lists, each loaded invoice becomes an id-to-text pair, with the client names taken
 * from a freshly read list of all clients.
 */
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using Norlania.BusinessLogic;
using Norlania.Library.Converters;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataTypes;
using System.Linq;


namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class ConceptInvoiceList : GenericEntityList<ConceptInvoice>, ICoupleDataList
    {
        public ConceptInvoiceList()
        {
            SetCrud(InvoiceCrud.Instance);
        }

        /// <summary>
        /// The filter sets IsConcept to true, unlike FinalInvoiceList.ReadNotPaid.
        /// </summary>
        public void ReadNotPaid()
        {
            InvoiceFilter filter = new InvoiceFilter();
            filter.IsPaid = NoPartialYes.No;
            filter.IsConcept = true;
            ReadList(filter);
        }

        #region ICoupleDataList

        public CoupleDataList GetCoupleDataList()
        {
            CoupleDataList result = new CoupleDataList();

            // Every client is read on each call, not only those referenced by the loaded invoices.
            ClientList clients = new ClientList();
            clients.ReadAll();

            foreach (InvoiceData data in _dataList.Cast<InvoiceData>())
            {
                // Text is number - date - company name - person name - case numbers; for a client
                // id not found, SingleOrDefault yields null and ?. passes null for both names.
                var s = StringTools.JoinSkipEmpty(" - ", data.Number.Value, NorlaniaToStringConverter.DateToString(data.Date.Value), clients.SingleOrDefault(client => client.Id == data.ClientId.Value)?.CompanyFullName, clients.SingleOrDefault(client => client.Id == data.ClientId.Value)?.FullName, data.CaseNumbers.Value);
                result.Add(data.RecordInformation.Id, s);
            }

            return result;
        }

        #endregion ICoupleDataList
    }
}
