/*
 * Loads final, non-concept invoices through the invoice CRUD, with reads of unpaid invoices
 * overall, for one case, or for a company and employee, each sorted by date. GetCoupleDataList
 * reads only the clients referenced by the loaded invoices and shows each invoice as number, date,
 * client name, concerning text and case numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.BusinessLogic;
using Norlania.Library.Converters;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class FinalInvoiceList : GenericEntityList<FinalInvoice>, ICoupleDataList
    {
        public FinalInvoiceList()
        {
            SetCrud(InvoiceCrud.Instance);
        }

        public void ReadNotPaid()
        {
            // Guid.Empty here means no case restriction.
            ReadNotPaidForCase(Guid.Empty);
        }

        public void ReadNotPaidForCase(Guid caseId)
        {
            InvoiceFilter filter = new InvoiceFilter();
            filter.IsPaid = NoPartialYes.No;
            filter.IsConcept = false;
            // Only a real case id adds a case condition; Guid.Empty leaves invoices of all cases.
            if (caseId != Guid.Empty)
            {
                filter.CaseId = caseId;
            }
            filter.SortByDate = true;
            ReadList(filter);
        }

        /// <summary>
        /// Unlike ReadNotPaidForCase, both ids are put on the filter as given, with no Guid.Empty
        /// check.
        /// </summary>
        public void ReadNotPaidForCompanyEmployee(Guid companyId, Guid employeeId)
        {
            InvoiceFilter filter = new InvoiceFilter();
            filter.IsPaid = NoPartialYes.No;
            filter.IsConcept = false;
            filter.CompanyId = companyId;
            filter.EmployeeId = employeeId;
            filter.SortByDate = true;
            ReadList(filter);
        }

        #region ICoupleDataList

        public CoupleDataList GetCoupleDataList()
        {
            var result = new CoupleDataList();

            ClientList clients = new ClientList();
            // Only the distinct client ids of the loaded invoices are requested; five invoices for
            // two clients read two clients.
            ClientFilter clientFilter = new ClientFilter
            {
                ClientIds = _dataList.Cast<InvoiceData>().Select(invoice => invoice.ClientId.Value).Distinct()
            };
            clients.ReadList(clientFilter);
            // Indexed by id so each invoice finds its client without a search.
            IDictionary<Guid, Client> clientDictionary = clients.ToDictionary(client => client.Id);

            foreach (InvoiceData data in _dataList.Cast<InvoiceData>())
            {
                // An invoice whose client was not read gets an empty name instead of a lookup
                // failure.
                string clientName = clientDictionary.ContainsKey(data.ClientId.Value) ? clientDictionary[data.ClientId.Value].CompanyOrPersonFullName : string.Empty;
                result.Add(data.RecordInformation.Id, StringTools.JoinSkipEmpty(" - ", data.Number.Value, NorlaniaToStringConverter.DateToString(data.Date.Value), clientName, data.Concerning.Value, data.CaseNumbers.Value));
            }

            return result;
        }

        #endregion ICoupleDataList
    }
}
