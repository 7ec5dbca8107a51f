/*
 * Holds one invoice row as a set of typed field objects, each bound to a column name, so a record
 * base class can work on them generically. The constructor points the record at the invoice table
 * name taken from the CRUD singleton. InitializeFields creates the fields and sets a few defaults,
 * and InitializeFieldList gathers those same objects into the base's field list. CloneFields
 * replaces each field with a clone taken from another invoice. Read-only properties hand out the
 * field objects themselves, so callers change values through them, and the change shows up in the
 * same objects the field list holds.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.DatabaseLayer.ValueTypes;

namespace SolneTec.DatabaseLayer.DataTypes
{
	/// <summary>
	/// Adding a column means touching three places: create the field in InitializeFields, add it in
	/// InitializeFieldList and copy it in CloneFields. A field left out of the list never reaches
	/// code that iterates _dataFields. A field left out of CloneFields keeps the instance's own
	/// field instead of a clone of the source's.
	/// </summary>
	class InvoiceData: RecordAbstract
	{
		#region Fields

		/// <summary>
		/// Each member is a field wrapper rather than a plain value; all of them go into a
		/// List&lt;IDataField&gt;, which is how the base class reaches them without knowing their
		/// types.
		/// </summary>
		private DataField<DateTime> _date;
		private DataField<Guid> _clientId;
		private DataField<Guid> _contactPersonId;
        private DataField<Guid> _caseId;
		private DataField<Guid> _companyId;
		private DataField<Guid> _employeeId;
		private DataStringField _number;
		private DataField<bool> _uncollectable;
		private DataField<bool> _debet;
		private DataField<bool> _concept;
        private DataField<bool> _isTaxable;
		private DataField<decimal> _invoiceTotal;
		private DataStringField _address;
		private DataStringField _introducingSentence;
		private DataStringField _invClosingSentence;
		private DataField<bool> _isDefaultClosingSentence;
		private DataField<bool> _isCredited;
		private DataField<Trivalent> _isPaid;
		private DataField<decimal> _amountPaid;
		private DataField<DateTime> _lastPaymentDate;
		private DataField<DateTime> _lastReminderDate;
		private DataObjectField<ReminderType, int> _lastReminderType;
        private DataStringField _caseNumbers;
	    private DataStringField _concerning;
	    private DataStringField _ourReference;
	    private DataStringField _yourReference;
		private DataField<RetainerSettlement> _retainerSettlement;
		private DataField<Language> _language;
		private DataField<decimal> _retainerStillLeft;
		private DataField<decimal> _retainerSettled;
		private DataField<bool> _showRetainerSettlement;
		private DataField<Guid> _recofaRetainerRequestId;
		private DataStringField _memo;
		private DataField<bool> _outsideEU;
		private DataField<bool> _doNotRemind;
		private DataStringField _eConnectExternalId;
		private DataStringField _eConnectConsignmentId;
		private DataField<SendingMethodType> _sendingMethod;
		private DataField<int> _payWithinDays;
		private DataStringField _lastYukiErrorMessage;
		private DataStringField _twinfieldTransactionNumber;



		#endregion Fields
		#region Constructor

		public InvoiceData()
		{
			// The table name is read from the CRUD singleton, so this record and its CRUD class
			// share one table name instead of each holding its own literal.
			RecordInformation.TableName = InvoiceCrud.Instance.TableName;
		}

		#endregion Constructor
		#region Initialization

		/// <summary>
		/// Each string is the column name the field binds to, and several differ from the property
		/// that exposes the field. For example, "Total" backs TotalOfInvoice, "AmountPaid" backs
		/// AmountSettled, "IsPaid" backs IsSettled and "NoVatOutsideEU" backs OutsideEU. Fields
		/// given no Value here keep whatever the wrapper holds after construction.
		/// </summary>
		protected override void InitializeFields()
		{
			_debet = new DataField<bool>("IsDebet");
			_concept = new DataField<bool>("IsConcept");
			// A new invoice starts with IsConcept true, so callers must clear it explicitly when
			// the invoice should no longer count as a concept.
			_concept.Value = true;
		    _isTaxable = new DataField<bool>("IsTaxable");
		    // IsTaxable also starts true; an untaxed invoice has to be switched off by the caller.
		    _isTaxable.Value = true;
			_date = new DataField<DateTime>("Date");
			_clientId = new DataField<Guid>("ClientGUID");
			_contactPersonId = new DataField<Guid>("ContactPersonGUID");
            _caseId = new DataField<Guid>("CaseGUID");
			_companyId = new DataField<Guid>("CompanyGUID");
			_employeeId = new DataField<Guid>("EmployeeGUID");
			_number = new DataStringField("Number");
			_uncollectable = new DataField<bool>("IsUncollectable");
			_invoiceTotal = new DataField<decimal>("Total");
			_address = new DataStringField("CustomerAddress");
			_introducingSentence = new DataStringField("IntroducingSentence");
			_invClosingSentence = new DataStringField("ClosingSentence");
			_isDefaultClosingSentence = new DataField<bool>("IsDefaultClosingSentence");
			_isCredited = new DataField<bool>("IsCredited");
			_language = new DataField<Language>("Language");
			// IsCredited is set to false explicitly at creation.
			_isCredited.Value = false;
			_isPaid = new DataField<Trivalent>("IsPaid");
			// Payment state is three-valued and starts as Trivalent.Unknown rather than false, so
			// a new invoice is neither marked paid nor unpaid until something sets it.
			_isPaid.Value = Trivalent.Unknown;
			_amountPaid = new DataField<decimal>("AmountPaid");
			_lastPaymentDate = new DataField<DateTime>("LastPaymentDate");
			_lastReminderDate = new DataField<DateTime>("LastReminderDate");
			_lastReminderType = new DataObjectField<ReminderType, int>("LastReminderType");
            _caseNumbers = new DataStringField("CaseNumbers");
		    _concerning = new DataStringField("Concerning");
		    _ourReference = new DataStringField("OurReference");
		    _yourReference = new DataStringField("YourReference");
			_retainerSettlement = new DataField<RetainerSettlement>("RetainerSettlement");
			// The retainer amounts bind to columns AmountStillLeft and AmountRetainerSettlement,
			// which do not match the field names.
			_retainerStillLeft = new DataField<decimal>("AmountStillLeft");
			_retainerSettled = new DataField<decimal>("AmountRetainerSettlement");
			_showRetainerSettlement = new DataField<bool>("ShowRetainerStillLeft");
			// The flag binds to column ShowRetainerStillLeft, is exposed as ShowRetainerSettlement
			// and starts false.
			_showRetainerSettlement.Value = false;
			_recofaRetainerRequestId = new DataField<Guid>("RecofaRetainerRequestGUID");
			_memo = new DataStringField("Memo");
			_outsideEU = new DataField<bool>("NoVatOutsideEU");
			_doNotRemind = new DataField<bool>("DoNotRemind");
			// DoNotRemind starts false, so a new invoice is not excluded from reminders unless a
			// caller sets it.
			_doNotRemind.Value = false;
			_eConnectExternalId = new DataStringField("EconnectExternalId");
			_eConnectConsignmentId = new DataStringField("EconnectConsignmentId");
			_sendingMethod = new DataField<SendingMethodType>("SendingMethod");
			_payWithinDays = new DataField<int>("PayWithinDays");
			_lastYukiErrorMessage = new DataStringField("LastYukiErrorMessage");
			_twinfieldTransactionNumber = new DataStringField("TwinfieldTransactionNumber");
		}

		/// <summary>
		/// This must run after InitializeFields, because it adds the current field references and
		/// any field still null would go into the list as null. The list is rebuilt from scratch
		/// and holds the very objects the properties return, so a value set through a property is
		/// what the base sees when it walks the list.
		/// </summary>
		protected override void InitializeFieldList()
		{
			_dataFields = new List<IDataField>();
			_dataFields.Add(_debet);
			_dataFields.Add(_concept);
			_dataFields.Add(_date);
			_dataFields.Add(_clientId);
			_dataFields.Add(_contactPersonId);
            _dataFields.Add(_caseId);
			_dataFields.Add(_companyId);
			_dataFields.Add(_employeeId);
			_dataFields.Add(_number);
			_dataFields.Add(_uncollectable);
			_dataFields.Add(_invoiceTotal);
			_dataFields.Add(_address);
			_dataFields.Add(_introducingSentence);
			_dataFields.Add(_invClosingSentence);
			_dataFields.Add(_isDefaultClosingSentence);
			_dataFields.Add(_isCredited);
		    _dataFields.Add(_isTaxable);
			_dataFields.Add(_isPaid);
			_dataFields.Add(_amountPaid);
			_dataFields.Add(_lastPaymentDate);
			_dataFields.Add(_lastReminderDate);
			_dataFields.Add(_lastReminderType);
            _dataFields.Add(_caseNumbers);
		    _dataFields.Add(_concerning);
		    _dataFields.Add(_ourReference);
		    _dataFields.Add(_yourReference);
			_dataFields.Add(_retainerSettlement);
			_dataFields.Add(_language);
			_dataFields.Add(_retainerStillLeft);
			_dataFields.Add(_retainerSettled);
			_dataFields.Add(_showRetainerSettlement);
			_dataFields.Add(_recofaRetainerRequestId);
			_dataFields.Add(_memo);
			_dataFields.Add(_outsideEU);
			_dataFields.Add(_doNotRemind);
			_dataFields.Add(_eConnectExternalId);
			_dataFields.Add(_eConnectConsignmentId);
			_dataFields.Add(_sendingMethod);
			_dataFields.Add(_payWithinDays);
			_dataFields.Add(_lastYukiErrorMessage);
			_dataFields.Add(_twinfieldTransactionNumber);
		}

		/// <summary>
		/// The cast throws InvalidCastException for any IData that is not an InvoiceData, so
		/// cloning only works between invoices.
		/// </summary>
		protected override void CloneFields(IData that)
		{
			CloneFields((InvoiceData)that);
		}

		/// <summary>
		/// Each field is replaced by the result of Clone on the source's field rather than by the
		/// source's object itself. The statement order differs from InitializeFieldList; only
		/// completeness matters here, since each assignment is independent.
		/// </summary>
		protected void CloneFields(InvoiceData that)
		{
			_debet = that._debet.Clone();
			_concept = that._concept.Clone();
			_date = that._date.Clone();
			_clientId = that._clientId.Clone();
			_contactPersonId = that._contactPersonId.Clone();
            _caseId = that._caseId.Clone();
			_companyId = that._companyId.Clone();
			_employeeId = that._employeeId.Clone();
			_number = that._number.Clone();
			_uncollectable = that._uncollectable.Clone();
			_invoiceTotal = that._invoiceTotal.Clone();
			_address = that._address.Clone();
			_introducingSentence = that._introducingSentence.Clone();
			_invClosingSentence = that._invClosingSentence.Clone();
			_isDefaultClosingSentence = that._isDefaultClosingSentence.Clone();
			_isCredited = that._isCredited.Clone();
		    _isTaxable = that._isTaxable.Clone();
			_isPaid = that._isPaid.Clone();
			_ourReference = that._ourReference.Clone();
			_yourReference = that._yourReference.Clone();
			_retainerSettlement = that._retainerSettlement.Clone();
			_caseNumbers = that._caseNumbers.Clone();
			_concerning = that._concerning.Clone();
			_amountPaid = that._amountPaid.Clone();
			_lastPaymentDate = that._lastPaymentDate.Clone();
			_lastReminderDate = that._lastReminderDate.Clone();
			_lastReminderType = that._lastReminderType.Clone();
			_language = that._language.Clone();
			_retainerStillLeft = that._retainerStillLeft.Clone();
			_retainerSettled = that._retainerSettled.Clone();
			_showRetainerSettlement = that._showRetainerSettlement.Clone();
			_recofaRetainerRequestId = that._recofaRetainerRequestId.Clone();
			_memo = that._memo.Clone();
			_outsideEU = that._outsideEU.Clone();
			_doNotRemind = that._doNotRemind.Clone();
			_eConnectExternalId = that._eConnectExternalId.Clone();
			_eConnectConsignmentId = that._eConnectConsignmentId.Clone();
			_sendingMethod = that._sendingMethod.Clone();
			_payWithinDays = that._payWithinDays.Clone();
			_lastYukiErrorMessage = that._lastYukiErrorMessage.Clone();
			_twinfieldTransactionNumber = that._twinfieldTransactionNumber.Clone();
		}
		#endregion Initialization

		#region Access to fields

        /// <summary>
        /// Every accessor is get-only and returns the field wrapper, not its value. Callers read
        /// and write through the returned field, and replacing the wrapper is only possible inside
        /// this class.
        /// </summary>
        public DataField<bool> IsDebet
		{
			get { return _debet; }
		}
		
        public DataField<bool> IsConcept
		{
			get { return _concept; }
		}

        public DataField<bool> IsTaxable
	    {
	        get
	        {
	            return _isTaxable;
	        }
	    }
		
        public DataField<DateTime> Date
		{
			get { return _date; }
		}

        public DataField<Guid> ClientId
        {
            get { return _clientId; }
		}

        public DataField<Guid> ContactPersonId
        {
		    get { return _contactPersonId; }
		}

        public DataField<Guid> CaseId
        {
            get { return _caseId; }
		}

        public DataField<Guid> CompanyId
        {
            get { return _companyId; }
		}

        public DataField<Guid> EmployeeId
        {
            get { return _employeeId; }
        }

        public DataStringField Number
		{
			get { return _number; }
        }

        public DataField<bool> IsUncollectable
        {
            get { return _uncollectable; }
		}

        /// <summary>
        /// Exposes _invoiceTotal, stored in column Total.
        /// </summary>
        public DataField<decimal> TotalOfInvoice
        {
            get { return _invoiceTotal; }
        }

        /// <summary>
        /// The name says settled but the field is _amountPaid, bound to column AmountPaid.
        /// </summary>
        public DataField<decimal> AmountSettled
        {
            get { return _amountPaid; }
		}

        public DataField<DateTime> LastPaymentDate
        {
            get { return _lastPaymentDate; }
        }

        public DataField<DateTime> LastReminderDate
        {
            get { return _lastReminderDate; }
        }

        public DataObjectField<ReminderType, int> LastReminderType
        {
            get { return _lastReminderType; }
        }

        public DataStringField Address
        {
            get { return _address; }
        }

        public DataStringField IntroducingSentence
        {
            get { return _introducingSentence; }
        }

        public DataStringField ClosingSentence
        {
            get { return _invClosingSentence; }
        }

        public DataField<bool> IsDefaultClosingSentence
        {
            get { return _isDefaultClosingSentence; }
        }

        public DataField<bool> IsCredited
        {
            get { return _isCredited; }
        }

        /// <summary>
        /// Returns the three-state _isPaid field (column IsPaid), which starts at
        /// Trivalent.Unknown, so callers must handle Unknown as well as true and false.
        /// </summary>
        public DataField<Trivalent> IsSettled
        {
            get { return _isPaid; }
        }

        public DataStringField CaseNumbers
        {
            get { return _caseNumbers; }
        }

        public DataStringField Concerning
        {
            get { return _concerning; }
	    }

        public DataStringField OurReference
        {
            get { return _ourReference; }
	    }

        public DataStringField YourReference
        {
            get { return _yourReference; }
        }

        public DataField<RetainerSettlement> RetainerSettlement
		{
			get { return _retainerSettlement; }
		}

        public DataField<Language> Language
        {
            get { return _language; }
		}

        public DataField<decimal> RetainerSettled
        {
            get { return _retainerSettled; }
        }

        public DataField<decimal> RetainerStillLeft
        {
            get { return _retainerStillLeft; }
		}

        public DataField<bool> ShowRetainerSettlement
        {
            get { return _showRetainerSettlement; }
        }

        public DataField<Guid> RecofaRetainerRequestId
        {
            get { return _recofaRetainerRequestId; }
		}

        public DataStringField Memo
        {
            get { return _memo; }
		}

        /// <summary>
        /// Backed by column NoVatOutsideEU.
        /// </summary>
        public DataField<bool> OutsideEU
        {
            get { return _outsideEU; }
        }

        public DataField<bool> DoNotRemind
        {
            get { return _doNotRemind; }
		}

	    public DataStringField EConnectExternalId
	    {
	        get { return _eConnectExternalId; }
	    }

	    public DataStringField EConnectConsignmentId
	    {
	        get { return _eConnectConsignmentId; }
	    }

        public DataField<SendingMethodType> SendingMethod
        {
            get { return _sendingMethod; }
        }

        public DataField<int> PayWithinDays
        {
            get { return _payWithinDays; }
        }

		public DataStringField LastYukiErrorMessage
		{
			get { return _lastYukiErrorMessage; }
		}

		public DataStringField TwinfieldTransactionNumber
		{
			get { return _twinfieldTransactionNumber; }
		}



		#endregion Access to fields

	}
}
