/*
 * Holds one payment record and handles creating, loading, validating, saving and deleting it. The
 * constructors and Open fetch the PaymentData through PaymentCrud, and the properties map straight
 * onto its fields. Save and Delete each follow the database call with
 * ConsistencyTools.UpdateRelatedRecords, passing the same record. Validate and DeleteValidation
 * return DataValidation results with translated messages for callers to check before Save or
 * Delete.
 */
using System;

using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataTypes;
using Internationalization;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.DatabaseLayer;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.Converters;

namespace SolneTec.BusinessLayer.Entities
{
	/// <summary>
	/// Summary description for Payment.
	/// </summary>
	public class Payment : IBusinessObject, IDeletableBusinessObject
	{
		// Private fields
		private PaymentData _data;

        #region Constructors
		/// <summary>
		/// Creates an Payment.
		/// </summary>
		public Payment()
		{
			// The new record exists only in memory until Save writes it.
			_data = PaymentCrud.Instance.Create();
		}




        /// <summary>
        /// Constructs an existing payment
        /// </summary>
        /// <param name="id">The record's identifier</param>
        public Payment(Guid id)
        {
            _data = PaymentCrud.Instance.Read(id);
        }
        #endregion // Constructors

		/// <summary>
		/// Internal constructor only for easy data retrieval in other places in this library.
		/// </summary>
		internal Payment(PaymentData data)
		{
			_data = data;
		}

		#region Public properties
		public Decimal Amount
		{
			get
			{
				return _data.Amount.Value;
			}

			set
			{
				_data.Amount.Value = value;
			}
		}

		public PaymentType Type
		{
			get
			{
				return _data.Type.Value;
			}
			set
			{
				_data.Type.Value = value;
			}
		}

		public Guid InvoiceId
		{
			get
			{
				return _data.InvoiceId.Value;
			}

			set
			{
				_data.InvoiceId.Value = value;
			}
		}

		/// <summary>
		/// Kept separate from InvoiceId; Validate checks only InvoiceId.
		/// </summary>
		public Guid CreditInvoiceId
		{
			get
			{
				return _data.CreditInvoiceId.Value;
			}

			set
			{
				_data.CreditInvoiceId.Value = value;
			}
		}

		public DateTime Date
		{
			get
			{
				return _data.Date.Value;
			}

			set
			{
				_data.Date.Value = value;
			}
		}

		public Boolean IsVisibleOnInvoice
		{
			get
			{
				return _data.IsVisibleOnInvoice.Value;
			}
			
			set
			{
				_data.IsVisibleOnInvoice.Value = value;
			}
		}

		public String Memo
		{
			get
			{
				return _data.Memo.Value;
			}

			set
			{
				_data.Memo.Value = value;
			}
		}

		public Guid CaseId
		{
			get
			{
				return _data.CaseId.Value;
			}

			set
			{
				_data.CaseId.Value = value;
			}
		}
		#endregion // Public properties

        #region Implementation of IBusinessObject
		public DataValidation DeleteValidation()
		{
			DataValidation validation = new DataValidation();

			// The confirmation message is added only while the result is OK or a warning. Because
			// it is itself a warning, the result stays a warning rather than becoming invalid.
			if (validation.Validation == Norlania.BusinessLogic.DataValidationEnumeration.DataOK || validation.Validation == Norlania.BusinessLogic.DataValidationEnumeration.DataWarning)
			{
				validation.AddMessage(I.T("Weet u zeker dat u deze betaling van {0} wilt verwijderen?", GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(this.Amount)), Norlania.BusinessLogic.DataValidationEnumeration.DataWarning);
			}

			return validation;
		}

		public void Delete()
		{
			PaymentCrud.Instance.Delete(this.Id);
            // Runs after the delete and passes the payment's in-memory data, which still holds its
            // amount and links.
            ConsistencyTools.UpdateRelatedRecords(_data);
        }

		public Guid Id
		{
            get { return _data.RecordInformation.Id; }
		}

		public void Open(Guid id)
		{
			_data = PaymentCrud.Instance.Read(id);
		}

		public void Save()
		{
			PaymentCrud.Instance.Write(_data);
			// The related update runs only after Write returns, and it is skipped if Write throws.
			ConsistencyTools.UpdateRelatedRecords(_data);
		}

		public void SetData(IData data)
		{
            // A wrong data type is rejected with an ArgumentException rather than a cast failure.
            // Null also fails the is-test, so it throws the same exception.
            if (data is PaymentData)
            {
                _data = (PaymentData)data;
            }
            else
            {
                throw new ArgumentException("Data is not of type PaymentData.");
            }
		}

		public DataValidation Validate()
		{
			DataValidation validation = new DataValidation();

            // A zero amount is invalid, while a negative amount only warns, since the message
            // treats it as money paid back to the client.
            if (_data.Amount.Value == 0)
            {
                validation.AddMessage(I.T("Het bedrag kan niet 0 zijn."), DataValidationEnumeration.DataInvalid);
            }
            if (_data.Amount.Value < 0)
            {
                validation.AddMessage(I.T("Weet u zeker dat u een negatief bedrag wilt invoeren?") + Environment.NewLine
                    + I.T("Dit impliceert dat u de relatie geldt terug heeft betaald."), DataValidationEnumeration.DataWarning);
            }

            // An empty Guid means no invoice is linked, which marks the data invalid.
            if (_data.InvoiceId.Value == Guid.Empty)
            {
                validation.AddMessage(I.T("U heeft geen declaratie ingevuld."), DataValidationEnumeration.DataInvalid);
            }
            
            // An unknown date is invalid, and only a known date is compared with today. Tomorrow's
            // date passes with a warning, while today passes without one because the test is
            // strictly greater.
            if (NorlaniaTypeConverter.IsDateUnknown(_data.Date.Value))
            {
                validation.AddMessage(I.T("U heeft geen datum ingevoerd."), DataValidationEnumeration.DataInvalid);
            }
            else if (_data.Date.Value > DateTime.Today)
            {
                validation.AddMessage(I.T("U heeft een datum in de toekomst ingevuld.") + Environment.NewLine
                    + I.T("Weet u zeker dat de datum {0} juist is.", _data.Date.Value.ToLongDateString()), DataValidationEnumeration.DataWarning);
            }
			
			// Column length checks run after the field rules and add their messages to the same
			// result.
			validation.ValidateMaxLength(PaymentCrud.Instance, _data);

			return validation;
		}
        #endregion
	}
}
