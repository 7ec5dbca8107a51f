/*
 * Describes one row linking a payment to a reminder, holding only the two Guid keys as fields
 * named after their columns. The constructor takes the table name from the crud singleton, the two
 * initialisation hooks create and list both fields, and CloneFields copies both from another
 * record of this type.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    /// <summary>
    /// The data type of a record in the table of <see cref="ReminderPaymentRelationshipCrud"/>.
    /// </summary>
    class ReminderPaymentRelationship
        : RecordAbstract
    {
        private DataField<Guid> _paymentId;
        private DataField<Guid> _reminderId;

        /// <remarks>
        /// Default constructor for a data record.
        /// </remarks>
        public ReminderPaymentRelationship()
            : base()
        {
            // The table name is read from the ReminderPaymentRelationshipCrud singleton on each
            // construction.
            RecordInformation.TableName = ReminderPaymentRelationshipCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
            _paymentId = new DataField<Guid>("PaymentGUID");
            _reminderId = new DataField<Guid>("ReminderGUID");
        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>(2)
            {
                _paymentId, _reminderId
            };
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws InvalidCastException when the other record is of a different type.
            CloneFields((ReminderPaymentRelationship)that);
        }

        protected void CloneFields(ReminderPaymentRelationship that)
        {
            _paymentId = that._paymentId.Clone();
            _reminderId = that._reminderId.Clone();
        }

        public DataField<Guid> PaymentId
        {
            get { return _paymentId; }
        }
        public DataField<Guid> ReminderId
        {
            get { return _reminderId; }
        }
    }
}
