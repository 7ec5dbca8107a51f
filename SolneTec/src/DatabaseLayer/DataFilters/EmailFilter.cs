/*
 * Narrows an email query by invoice id and reminder id. Each id that is not Guid.Empty adds one
 * equality condition, and setting both requires both. The constructor calls Reset, so a new filter
 * starts with no conditions.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class EmailFilter : DataFilter, IDataFilter
    {
        private Guid _invoiceId;
        private Guid _reminderId;

        public EmailFilter()
        {
            Reset();
        }

        public override void Reset()
        {
            _invoiceId = Guid.Empty;
            _reminderId = Guid.Empty;
        }

        /// <summary>
        /// Column names are the EmailCrud table name followed by the EmailData field's
        /// DatabaseField. The EmailData instance only provides those names.
        /// </summary>
        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            EmailData email = new EmailData();
            string tableName = EmailCrud.Instance.TableName;

            if (_invoiceId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + email.InvoiceId.DatabaseField, _invoiceId);
            }
            if (_reminderId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + email.ReminderId.DatabaseField, _reminderId);
            }
        }

        public Guid InvoiceId
        {
            get { return _invoiceId; }
            set { _invoiceId = value; }
        }

        public Guid ReminderId
        {
            get { return _reminderId; }
            set { _reminderId = value; }
        }


    }
}
