/*
 * Reads invoices joined to their client from the InvoicesWithClient query, and attaches each row's
 * client data to the invoice built by Invoice.CreateInstance. SetTagProperties then fills the
 * invoice tags before the values are returned. Invoice and client columns are added to one select,
 * so both come from the same row.
 */
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataQueryReaders
{
    public static class InvoiceWithClientReader
    {
        public const string QUERY_NAME = "InvoicesWithClient";

        public static ICollection<Invoice> ReadQuery()
        {
            // A null filter adds no where clause and reads every row.
            return ReadQuery(null);
        }
        
        public static ICollection<Invoice> ReadQuery(IDataFilter filter)
        {
            //Bepaal welke data ingelezen moet worden
            Dictionary<Guid, Invoice> retValue = new Dictionary<Guid, Invoice>();

            //Lees de Query in
            using (IDbSelectCommand cmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                cmd.TableName = QUERY_NAME;

                InvoiceCrud.Instance.SetRecordInformationFields(cmd);
                InvoiceCrud.Instance.SetDataFields(cmd);

                ClientCrud.Instance.SetRecordInformationFields(cmd);
                ClientCrud.Instance.SetDataFields(cmd);

                if (filter != null)
                {
                    filter.SetWhereClauses(cmd);

                }

                cmd.Execute();


                InvoiceData data;
                while (InvoiceCrud.Instance.ReadFromSelectCommand(cmd, out data))
                {

                    Invoice invoice = Invoice.CreateInstance(data);

                    // Reads the client columns of the row just read by ReadFromSelectCommand.
                    ClientData clientData = ClientCrud.Instance.GetCurrentData(cmd);
                    invoice.SetClientData(clientData);

                    // Duplicate invoice ids in the result throw ArgumentException.
                    retValue.Add(invoice.Id, invoice);
                }
            }

            // Tagging runs once over the whole dictionary, after the command is disposed.
            SetTagProperties.SetTags("Invoice", retValue);

            return retValue.Values;

        }



    }
}
