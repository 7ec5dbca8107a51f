/*
 * Maps one invoiced activity line to its database columns. Each DataField is built with its column
 * name, put into the record's field list and exposed through a property that returns the field
 * object itself, so callers read and write through those objects. The constructor takes the table
 * name from InvoicedActivityCrud's singleton, so this record and that crud use the same table.
 * InitializeFields has to run before InitializeFieldList, because the list takes whatever field
 * references exist at that moment. CloneFields replaces every field with a clone taken from
 * another record of this type.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    /// <summary>
    /// Shares its interface with InvoicedDisbursementData. Both classes expose InvoiceId, Date,
    /// Description, Amount, VatPercentage, ClientFactor, ItemId, CaseId, IsCredited and
    /// DebetInvoiceId.
    /// </summary>
    internal class InvoicedActivityData : RecordAbstract, IInvoicedActivityOrDisbursementData
    {
        private DataField<Guid> _invoiceId;            // Invoice Guid being charged
        private DataField<DateTime> _date;             // Date of activity or disbursement
        private DataStringField _description;          // Description of activity or disbursement
        private DataField<Guid> _employeeId;           // Lawyer Guid performing activity
        private DataField<Decimal> _hourlyRate;        // Hourly rate of lawyer
        private DataField<int> _duration;              // Duration of activity 
        private DataField<Decimal> _amount;            // Amount charged 
        private DataField<Decimal> _officeCostsPercentage; // office costs percentage at the time of invoice  
        private DataField<Decimal> _vatPercentage;     // VAT percentage at the time of invoice
        private DataField<Decimal> _feeFactor;         // office factor at the time of the invoice
        private DataField<Decimal> _clientFactor;      // client factor at the time of the invoice
        /// <summary>
        /// ActivityId and ItemId both return this field, so both names read and write the one
        /// ActivityGUID column.
        /// </summary>
        private DataField<Guid> _originalActivityId;   // ActivityGUID

        private DataField<int> _dayOrder;             // DayOrder in which activity was performed, for sorting only.
        /// <summary>
        /// Bound to CaseGUID, the same column name the disbursement record uses.
        /// </summary>
        private DataField<Guid> _caseId;
        private DataField<bool> _isCredited;         // an invoice item may be adjusted to the point where it can be resent, this flag indicates if it has been credited 
        private DataField<Guid> _debetInvoiceId;
        /// <summary>
        /// Destination, distance and travel cost exist only on activity lines; the disbursement
        /// record has no such fields.
        /// </summary>
        private DataStringField _destination;
        private DataField<int> _distance;
        /// <summary>
        /// Exposed as TravelingCostPerKm but bound to the column TravelingCost.
        /// </summary>
        private DataField<decimal> _travelingCost;
        public InvoicedActivityData()
        {
            // The table name is set here and the columns are set in InitializeFields, so the
            // record and its crud agree on the table without repeating its name.
            RecordInformation.TableName = InvoicedActivityCrud.Instance.TableName;
        }

        /// <summary>
        /// The column names given here are what the fields bind to, and several differ from the
        /// field or property names. For example, _hourlyRate binds to HourlyRate and is exposed as
        /// HourFee, and _feeFactor binds to RateFactor.
        /// </summary>
        protected override void InitializeFields()
        {
            _invoiceId = new DataField<Guid>("InvoiceGUID");
            _date = new DataField<DateTime>("Date");
            _description = new DataStringField("Description");
            _employeeId = new DataField<Guid>("EmployeeGUID");
            _hourlyRate = new DataField<Decimal>("HourlyRate");
            _duration = new DataField<int>("Duration");
            _amount = new DataField<Decimal>("Amount");
            _officeCostsPercentage = new DataField<Decimal>("OfficeCosts");
            // The VAT column is named Vat here, while the disbursement record binds to
            // VatPercentage.
            _vatPercentage = new DataField<Decimal>("Vat");
            _feeFactor = new DataField<Decimal>("RateFactor");
            _clientFactor = new DataField<Decimal>("ClientFactor");
            _originalActivityId = new DataField<Guid>("ActivityGUID");
            _dayOrder = new DataField<int>("DayOrder");
            _caseId = new DataField<Guid>("CaseGUID");
            _isCredited = new DataField<bool>("IsCredited");
            _debetInvoiceId = new DataField<Guid>("DebetInvoiceGUID");
            _destination = new DataStringField("Destination");
            _distance = new DataField<int>("Distance");
            _travelingCost = new DataField<Decimal>("TravelingCost");
        }

        protected override void InitializeFieldList()
        {
            // Holds the field objects current at this call. If InitializeFields had not run yet,
            // these entries would be null.
            _dataFields = new List<IDataField>(15)
            {
                _invoiceId,
                _date,
                _description,
                _employeeId,
                _hourlyRate,
                _duration,
                _amount,
                _officeCostsPercentage,
                _vatPercentage,
                _feeFactor,
                _clientFactor,
                _originalActivityId,
                _dayOrder,
                _caseId,
                _isCredited,
                _debetInvoiceId,
                _destination,
                _distance,
                _travelingCost
            };
        }

        /// <summary>
        /// The cast throws InvalidCastException when that is any other record type.
        /// </summary>
        protected override void CloneFields(IData that)
        {
            CloneFields((InvoicedActivityData)that);
        }

        /// <summary>
        /// Each field, including the travel fields and the credit flag, is copied from that record.
        /// A new field has to be added here as well as in InitializeFields, InitializeFieldList and
        /// the properties.
        /// </summary>
        protected void CloneFields(InvoicedActivityData that)
        {
            _invoiceId = that._invoiceId.Clone();
            _date = that._date.Clone();
            _description = that._description.Clone();
            _employeeId = that._employeeId.Clone();
            _hourlyRate = that._hourlyRate.Clone();
            _duration = that._duration.Clone();
            _amount = that._amount.Clone();
            _officeCostsPercentage = that._officeCostsPercentage.Clone();
            _vatPercentage = that._vatPercentage.Clone();
            _feeFactor = that._feeFactor.Clone();
            _clientFactor = that._clientFactor.Clone();
            _originalActivityId = that._originalActivityId.Clone();
            _dayOrder = that._dayOrder.Clone();
            _caseId = that._caseId.Clone();
            _isCredited = that._isCredited.Clone();
            _debetInvoiceId = that._debetInvoiceId.Clone();
            _destination = that._destination.Clone();
            _distance = that._distance.Clone();
            _travelingCost = that._travelingCost.Clone();
        }

        #region Properties
        // Common
        public DataField<Guid> InvoiceId => _invoiceId;
        public DataField<DateTime> Date => _date;
        public DataStringField Description => _description;
        public DataField<Guid> EmployeeId => _employeeId;
        /// <summary>
        /// HourFee returns _hourlyRate, and RateFactor below returns _feeFactor, so the property
        /// names do not match the field names.
        /// </summary>
        public DataField<decimal> HourFee => _hourlyRate;
        public DataField<int> Duration => _duration;
        public DataField<decimal> Amount => _amount;
        public DataField<decimal> OfficeCostPercentage => _officeCostsPercentage;
        public DataField<decimal> VatPercentage => _vatPercentage;
        public DataField<decimal> RateFactor => _feeFactor;
        public DataField<decimal> ClientFactor => _clientFactor;
        public DataField<Guid> ActivityId => _originalActivityId;

        // DebetInvoice 
        public DataField<Guid> ItemId => _originalActivityId;

        public DataField<int> DayOrder => _dayOrder;
        public DataField<Guid> CaseId => _caseId;
        public DataField<bool> IsCredited => _isCredited;
        public DataField<Guid> DebetInvoiceId => _debetInvoiceId;
        public DataStringField Destination => _destination;
        public DataField<int> Distance => _distance;
        /// <summary>
        /// Returns the field bound to TravelingCost; nothing here multiplies it by Distance.
        /// </summary>
        public DataField<Decimal> TravelingCostPerKm => _travelingCost;
        #endregion Properties
    }
}
