/*
 * Exposes each payment field through a read-only property that returns the matching private
 * member.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal partial class PaymentData
    {
        public DataField<DateTime> Date { get { return _date; } }

        public DataField<decimal> Amount { get { return _amount; } }

        public DataField<Guid> InvoiceId { get { return _invoiceId; } }

        /// <summary>
        /// CreditInvoiceId returns _creditId, the field for the CreditInvoiceGUID column.
        /// </summary>
        public DataField<Guid> CreditInvoiceId { get { return _creditId; } }

        public DataField<PaymentType> Type { get { return _type; } }

        public DataField<bool> IsVisibleOnInvoice { get { return _isVisibleOnInvoice; } }

        public DataStringField Memo { get { return _memo; } }

        public DataField<Guid> CaseId { get { return _caseId; } }
    }
}
