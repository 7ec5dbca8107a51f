/*
 * Gives a read-only view of one invoiced disbursement record. Each property returns a field of the
 * InvoicedDisbursementData held in _data, and the related Case is read through CaseCrud on first
 * use and then cached. A row arrives in one of two ways: the id constructor and Open read it
 * through InvoicedDisbursementCrud, while the internal constructor and SetData take a row already
 * read. Save, Delete and Validate throw, so invoiced disbursements are not changed through this
 * class.
 */
using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    /// <summary>
    /// Summary description for InvoicedDisbursement.
    /// </summary>
    public class InvoicedDisbursement : IBusinessObject, IDisbursement
    {
        /// <summary>
        /// Internal so DummyInvoicedDisbursement can fill it directly.
        /// </summary>
        internal InvoicedDisbursementData _data;
        /// <summary>
        /// Protected, so subclasses can set a case in advance; any non-null value here stops the
        /// Case getter from reading one. Open and SetData leave it untouched.
        /// </summary>
        protected Case _case;

        #region Constructors
        /// <summary>
        /// Construct an empty InvoicedDisbursement
        /// </summary>
        public InvoicedDisbursement()
        {
            // Deliberately empty
        }

        /// <summary>
        /// Construct an entity based on the id
        /// </summary>
        /// <param name="id">An id</param>
        public InvoicedDisbursement(Guid id)
        {
            // Reads the row at once, whereas the parameterless constructor leaves _data null, so
            // its properties throw until Open or SetData is called.
            _data = InvoicedDisbursementCrud.Instance.Read(id);
        }
        #endregion // Constructors

        #region Internal Methods and constructors
        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="data">Data</param>
        internal InvoicedDisbursement(InvoicedDisbursementData data)
        {
            // Keeps the given row with no read and no null check; a null only shows up later, when
            // a property is read.
            _data = data;
        }
        #endregion // Internal Methods

        #region Public Properties
        public virtual Case Case
        {
            get
            {
                if (_case == null)
                {
                    // Built from the CaseId in _data at the time of first access, then reused by
                    // every later call.
                    _case = new Case(CaseCrud.Instance.Read(_data.CaseId.Value));
                }
                return _case;
            }
        }

        public virtual Guid CaseId
        {
            get { return _data.CaseId.Value; }
        }

        public virtual String Description
        {
            get { return _data.Description.Value; }
        }


        public virtual Decimal Amount
        {
            get { return _data.Amount.Value; }
        }

        /// <summary>
        /// Stored separately from Amount, and TotalAmount is based on this value.
        /// </summary>
        public virtual Decimal AmountInvoiced
        {
            get { return _data.AmountInvoiced.Value; }
        }

        /// <summary>
        /// A fraction, not a whole percentage: 0.21 means 21%, as the 1 + VatPercentage factor in
        /// TotalAmount requires.
        /// </summary>
        public virtual Decimal VatPercentage
        {
            get { return _data.VatPercentage.Value; }
        }

        public virtual DateTime Date
        {
            get { return _data.Date.Value; }
        }

        public virtual Guid DisbursementId
        {
            get { return _data.DisbursementId.Value; }
        }

        public virtual Guid InvoiceId
        {
            get { return _data.InvoiceId.Value; }
        }

        public virtual Boolean IsCredited
        {
            get { return _data.IsCredited.Value; }
        }

        public virtual Guid DebetInvoiceId
        {
            get { return _data.DebetInvoiceId.Value; }
        }

        public Decimal TotalAmount
        {
            // AmountInvoiced plus VAT, not Amount. Example: 100 invoiced at 0.21 gives 121.
            get { return _data.AmountInvoiced.Value * (1.0M + _data.VatPercentage.Value); }
        }
        #endregion // Public Properties

        #region Implementation of IBusinessObject
        /// <summary>
        /// Follows whichever row Open or SetData last placed in _data.
        /// </summary>
        public Guid Id { get { return _data.RecordInformation.Id; } }

        /// <summary>
        /// Invoiced disbursements are read-only: Delete, Save and Validate always throw.
        /// </summary>
        public void Delete()
        {
            throw new InvalidOperationException();
        }


        public void Save()
        {
            throw new InvalidOperationException();
        }


        public void Open(Guid id)
        {
            // Swaps in another row but keeps _case, so a Case read earlier is still returned
            // afterwards.
            _data = InvoicedDisbursementCrud.Instance.Read(id);
        }

        public DataValidation Validate()
        {
            throw new InvalidOperationException();
        }

        public void SetData(IData data)
        {
            // Casts directly: another data type throws InvalidCastException, while null is
            // accepted and leaves _data null.
            _data = (InvoicedDisbursementData)data;
        }
        #endregion // Implementation of IBusinessObject
    }
}
