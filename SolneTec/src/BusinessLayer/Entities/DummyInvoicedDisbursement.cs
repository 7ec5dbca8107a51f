using System;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    /// <summary>
    /// This class can be used to _show_ this type of object in reports.
    /// It cannot be used for any other purpose.
    /// </summary>
    public class DummyInvoicedDisbursement : InvoicedDisbursement
    {
        /// <summary>
        /// Creates a detached data object that is never read from or written to the database, so it
        /// can carry values only for display.
        /// </summary>
        public DummyInvoicedDisbursement()
        {
            _data = new InvoicedDisbursementData();
        }

        #region Public Properties
        /// <summary>
        /// Most of these hide the base properties with setters only; reading through this type does
        /// not compile, while reading through an InvoicedDisbursement reference still returns the
        /// base value.
        /// </summary>
        new public Guid CaseId { set { _data.CaseId.Value = value; } }

        new public String Description
        {
            get { return _data.Description.Value; }
            set { _data.Description.Value = value; }
        }

        new public Decimal Amount
        {
            get { return _data.Amount.Value; }
            set { _data.Amount.Value = value; }
        }

        new public Decimal AmountInvoiced { set { _data.AmountInvoiced.Value = value; } }

        new public Decimal VatPercentage { set { _data.VatPercentage.Value = value; } }

        new public DateTime Date { set { _data.Date.Value = value; } }

        new public Guid InvoiceId { set { _data.InvoiceId.Value = value; } }
        #endregion // Public Properties
    }
}
