/*
 * Builds the client set that every debtor export writes out: a select over the client table,
 * inner-joined to invoices, narrowed by the invoice filter settings held in the base class, and
 * optionally anonymized. Subclasses call GetClientList from their line-building code, so which
 * clients appear is decided here for all of those formats.
 */
using Norlania.DataAccess.DataCommands;
using System.Collections.Generic;
using System.Linq;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.Export.Debtors
{
    public abstract class ExportDebtorsToAccountingSystem : ExportToAccountingSystem
    {
        /// <summary>
        /// Returns only clients with at least one invoice row that passes the filter, because the
        /// inner join drops clients that have no matching invoice.
        /// </summary>
        protected List<Client> GetClientList()
        {
            var clientList = new ClientList();
            using (var selectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                var invoiceFilter = new InvoiceFilter();
                var invoiceData = new InvoiceData();

                //it is not performant to select the invoiceIds first and then filter the clients
                //So if a list of invoiceIds is provided we don't filter to the invoice date...
                if (_invoiceIds == null)
                {
                    // The date range applies only when no invoice id list is given; with ids, the
                    // id list alone decides, so listed invoices outside the dates still count.
                    invoiceFilter.FromDate = _startDate;
                    invoiceFilter.ToDate = _endDate;
                }
                else
                {
                    invoiceFilter.InvoiceIds = _invoiceIds;
                }
                invoiceFilter.EmployeeId = _employeeId;
                invoiceFilter.CompanyId = _companyId;
                // Invoices flagged as concept never qualify a client for the export.
                invoiceFilter.IsConcept = false;

                selectCommand.TableName = ClientCrud.Instance.TableName;
                selectCommand.AddInnerJoin(InvoiceCrud.Instance.TableName, "ClientsGUID", "InvoicesClientGUID", false);

                ClientCrud.Instance.SetRecordInformationFields(selectCommand);
                ClientCrud.Instance.SetDataFields(selectCommand);

                selectCommand.Where.AddWhere(ClientCrud.Instance.TableName + invoiceData.Number.DatabaseField, string.Empty, Norlania.DataAccess.DataCommands.DbFieldComparer.NotEqualTo);
                invoiceFilter.SetWhereClauses(selectCommand);

                clientList.ReadList(selectCommand);
                // When set, the list holds what Anonimize returns for each client instead of the
                // clients as read.
                if (AnonimizeData)
                {
                    return clientList.Select(c => c.Anonimize()).ToList();
                }
                return clientList.ToList();
            }
        }
    }
}
