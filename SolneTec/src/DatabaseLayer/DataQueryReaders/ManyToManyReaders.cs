/*
 * Reads one side of a many-to-many link together with the link row itself.
 * ManyToManyRelationshipReader holds the query name and the link crud. GetRelationship selects
 * from that query with the fields of the chosen data crud and of the link crud, and returns one
 * DataWithRelationship per row. The reminder–payment and reminder–invoice readers are lazily
 * created singletons that set both fields in their constructors and pick the data crud by
 * direction, so the same link query serves both ways.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using System;
using System.Collections.Generic;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataQueryReaders
{
    internal class ReminderPaymentAndRelationshipReader : ManyToManyRelationshipReader
    {
        private static ReminderPaymentAndRelationshipReader _instance;

        private ReminderPaymentAndRelationshipReader()
        {
            _queryName = "ReminderPaymentAndRelationship";
            _crudRelationship = ReminderPaymentRelationshipCrud.Instance;
        }

        public static ReminderPaymentAndRelationshipReader Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ReminderPaymentAndRelationshipReader();
                }
                return _instance;
            }
        }

        public ICollection<DataWithRelationship> GetRemindersByPaymentId(Guid PaymentId)
        {
            ReminderPaymentFilter filter = new ReminderPaymentFilter();
            filter.PaymentId = PaymentId;
            // ReminderCrud fills Data, so each item holds a reminder linked to the payment plus
            // the link row.
            return GetRelationship(filter, ReminderCrud.Instance);
        }

        public ICollection<DataWithRelationship> GetPaymentsByReminderId(Guid reminderId)
        {
            ReminderPaymentFilter filter = new ReminderPaymentFilter();
            filter.ReminderId = reminderId;
            return GetRelationship(filter, PaymentCrud.Instance);
        }
    }


    public class ManyToManyRelationshipReader
    {
        /// <summary>
        /// Set by each derived constructor; GetRelationship uses both, so they must be set before
        /// it runs.
        /// </summary>
        protected string _queryName;
        protected Norlania.DataAccess.AbstractClasses.ICrud _crudRelationship;

        /// <summary>
        /// The filter is required: a null filter throws when SetWhereClauses is called on it.
        /// </summary>
        protected ICollection<DataWithRelationship> GetRelationship(IDataFilter filter, ICrud dataCrud)
        {

            List<DataWithRelationship> retValue = new List<DataWithRelationship>();

            using (IDbSelectCommand cmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                cmd.TableName = _queryName;

                // Data fields and link fields share one select, so both crud classes read from the
                // same current row.
                dataCrud.SetRecordInformationFields(cmd);
                dataCrud.SetDataFields(cmd);

                _crudRelationship.SetRecordInformationFields(cmd);
                _crudRelationship.SetDataFields(cmd);

                filter.SetWhereClauses(cmd);

                cmd.Execute();

                // An empty result gives an empty list, never null.
                while (cmd.Read())
                {
                    var data = dataCrud.GetCurrentData(cmd);
                    var relationshipData = _crudRelationship.GetCurrentData(cmd);

                    var dataWithRealtion = new DataWithRelationship();
                    dataWithRealtion.Data = data;
                    dataWithRealtion.Relationship = relationshipData;
                    retValue.Add(dataWithRealtion);
                }

                return retValue;

            }


        }

        /// <summary>
        /// Data holds the row read by the chosen data crud, and Relationship holds the link row
        /// read by _crudRelationship.
        /// </summary>
        public class DataWithRelationship
        {
            public IData Data;
            public IData Relationship;

        }
    }

    internal class ReminderInvoiceAndRelationshipReader : ManyToManyRelationshipReader
    {
        private static ReminderInvoiceAndRelationshipReader _instance;

        private ReminderInvoiceAndRelationshipReader()
        {
            _queryName = "ReminderInvoiceAndRelationship";
            _crudRelationship = ReminderInvoiceRelationshipCrud.Instance;
        }

        public static ReminderInvoiceAndRelationshipReader Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ReminderInvoiceAndRelationshipReader();
                }
                return _instance;
            }
        }

        public ICollection<DataWithRelationship> GetRemindersByInvoiceId(Guid invoiceId)
        {
            ReminderInvoiceFilter filter = new ReminderInvoiceFilter();
            filter.InvoiceId = invoiceId;
            return GetRelationship(filter, ReminderCrud.Instance);
        }

        public ICollection<DataWithRelationship> GetInvoicesByReminderId(Guid reminderId)
        {
            ReminderInvoiceFilter filter = new ReminderInvoiceFilter();
            filter.ReminderId = reminderId;
            // InvoiceCrud fills Data, so the results are invoices linked to the reminder.
            return GetRelationship(filter, InvoiceCrud.Instance);
        }
    }
}
