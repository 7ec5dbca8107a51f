using System;

using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataTypes;
using Internationalization;
using SolneTec.DatabaseLayer.DataCrud;
using Norlania.BusinessLogic;
using Norlania.Library.Converters;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.BusinessLayer.Entities
{
	/// <summary>
	/// A retainer received from a client: Amount is the original sum and AmountLeft what is still
	/// unused, both before office costs and VAT.
	/// </summary>
	public class Retainer : IBusinessObject, IDeletableBusinessObject
	{
		// Private fields
		private RetainerData _data;

		/// <summary>
		/// Creates an Retainer.
		/// </summary>
		public Retainer()
		{
			_data = RetainerCrud.Instance.Create();
		}




        /// <summary>
        /// Constructs an existing retainer
        /// </summary>
        /// <param name="id">The record's identifier</param>
        public Retainer(Guid id)
        {
            _data = RetainerCrud.Instance.Read(id);
        }


        // Optionele constructor
		internal Retainer(RetainerData data)
		{
			_data = data;
		}

		#region Public properties
        /// <summary>
        /// Dit bedrag kan niet van het voorschot af, dat gaat via declaraties.
        /// </summary>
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

        public Decimal AmountLeft
        {
            get
            {
                // A stored AmountLeft at or below Int32.MinValue is read as "never set", so the
                // full Amount counts as still available.
                if (_data.AmountLeft.Value <= Int32.MinValue)
                {
                    return Amount;
                }
                return _data.AmountLeft.Value;
            }
            set
            {
                _data.AmountLeft.Value = value;
            }
        }




        /// <summary>
        /// Office costs are added first and VAT is charged on the result. Example: 1000 left, 0.06
        /// office costs, 0.21 VAT gives 1060, then 1060 + 222.60 = 1282.60.
        /// </summary>
        public Decimal TotalAmountLeft
        {
            get
            {
                Decimal total = AmountLeft;
                if (OfficeCostPercentage > 0)
                {
                    // Percentages are fractions, not whole numbers: 0.06 means 6%.
                    total += (total * OfficeCostPercentage);
                }
                if (VatPercentage > 0)
                {
                    total += (total * VatPercentage);
                }
                return total;
            }
        }

        public Decimal TotalAmount
        {
            get
            {
                Decimal total = Amount;
                if (OfficeCostPercentage > 0)
                {
                    total += (total * OfficeCostPercentage);
                }
                if (VatPercentage > 0)
                {
                    total += (total * VatPercentage);
                }
                return total;
            }
        }

        /// <summary>
        /// Geeft aan of het voorschot geheel is verrekend met declaraties. IsSettled wordt automatisch bepaald. Er is
        /// als het goed is dus geen mogelijkheid voor de gebruiker om dit flag in te schakelen.
        /// </summary>
		public Boolean IsSettled
		{
			get
			{
				return _data.IsSettled.Value;
			}
		}

        /// <summary>
        /// De relatie waar het voorschot betrekking op heeft.
        /// </summary>
		public Guid ClientId
		{
			get
			{
				return _data.ClientId.Value;
			}

			set
			{
                // Client and invoice can only be set before the first save; afterwards the setter
                // throws.
                if (!_data.RecordInformation.NewData)
                {
                    throw new InvalidOperationException("You cannot change a retainer that is saved already.");
                }
				_data.ClientId.Value = value;
			}
		}

        /// <summary>
        /// Het kantoor waar het voorschot is ontvangen.
        /// </summary>
        public Guid CompanyId
        {
            get { return _data.CompanyId.Value; }
            set { _data.CompanyId.Value = value; }
        }
        /// <summary>
        /// De behandelend advocaat van wie het voorschot is ontvangen.
        /// </summary>
        public Guid EmployeeId
        {
            get { return _data.EmployeeId.Value; }
            set { _data.EmployeeId.Value = value; }
        }

        /// <summary>
        /// Het declaratienummer van de declaratie waarmee is aangegeven dat er een voorschot is
        /// ontvangen (debet)
        /// </summary>
		public Guid InvoiceId
		{
			get
			{
				return _data.InvoiceId.Value;
			}

			set
			{
                if (!_data.RecordInformation.NewData)
                {
                    throw new InvalidOperationException("You cannot change a retainer that is saved already.");
                }
				_data.InvoiceId.Value = value;
			}
		}

        /// <summary>
        /// Dossiernummer dat bij dit voorschot hoort en dat in eerste instantie is aangegeven op de
        /// declaratie waarmee dit bedrag is ontvangen.
        /// </summary>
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

		public Decimal OfficeCostPercentage
		{
			get
			{
				return _data.OfficeCosts.Value;
			}

			set
			{
				_data.OfficeCosts.Value = value;
			}
		}

		public Decimal OfficeCostAmountLeft
		{
			get
			{
				// Uses the raw percentage, with no check for zero or negative, unlike
				// TotalAmountLeft.
				return _data.OfficeCosts.Value * this.AmountLeft;
			}

		}

        public Decimal VatPercentage
		{
			get
			{
				return _data.Vat.Value;
			}

			set
			{
				_data.Vat.Value = value;
			}
		}
		#endregion // Public properties

		#region IBusinessObject Members
        /// <summary>
        /// Deletes the retainer. Warning, this method should be used with great prudence because
        /// a retainer is a unique transaction that cannot be retrieved anywhere if once deleted.
        /// </summary>
		public void Delete()
		{
            RetainerCrud.Instance.Delete(this.Id);
		}

		public Guid Id
		{
            get { return _data.RecordInformation.Id; }
		}

		public void Open(Guid id)
		{
            _data = RetainerCrud.Instance.Read(id);
		}

		public void Save()
		{
			// Settled is recomputed on every save: a remainder of 0.02 or less counts as fully
			// used, so rounding cents do not keep a retainer open. This reads the AmountLeft
			// property, so the Int32.MinValue "unset" case counts the full Amount as available.
			_data.IsSettled.Value = AmountLeft <= 0.02M;
			RetainerCrud.Instance.Write(_data);
		}

		public void SetData(IData data)
		{
			_data = (RetainerData)data;
		}

		public DataValidation Validate()
		{
			DataValidation validation = new DataValidation();

			validation.ValidateMaxLength(RetainerCrud.Instance, _data);

			return validation;
		}

		public DataValidation DeleteValidation()
		{
			DataValidation validation = new DataValidation();

			// A retainer created from an invoice gets a warning pointing to crediting that invoice
			// instead of deleting it.
			if (!_data.InvoiceId.Value.Equals(Guid.Empty))
            {
                FinalInvoice invoice = new FinalInvoice(_data.InvoiceId.Value);
                validation.AddMessage(I.T("Dit voorschot is gemaakt op declaratie {0} d.d. {1}.",
                    invoice.Number, invoice.Date.ToLongDateString()) + Environment.NewLine
						+ I.T("Mits het voorschot nog niet gebruikt is kunt u dit voorschot vereffenen door de voorschotdeclaratie te crediteren."),
						DataValidationEnumeration.DataWarning);
			}
			
			// Any use at all, i.e. AmountLeft below Amount, blocks deletion with a warning.
			if (_data.AmountLeft.Value < _data.Amount.Value)
			{
				validation.AddMessage(I.T("Het voorschot is al gebruikt. U kunt dit voorschot niet verwijderen."), DataValidationEnumeration.DataWarning);
			}

			// The confirmation question is added only when no earlier warning was raised.
			if (validation.Validation == DataValidationEnumeration.DataOK)
			{
				validation.AddMessage(I.T("Weet u heel zeker dat u het voorschot van {0} wilt verwijderen?",
					NorlaniaToStringConverter.MoneyToPrintableString(_data.Amount.Value)), DataValidationEnumeration.DataWarning);
			}

			return validation;
		}
		#endregion
	}
}
