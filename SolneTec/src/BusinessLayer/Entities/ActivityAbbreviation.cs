/*
 * Wraps one activity abbreviation record (a code, a description and a default rate factor) as a
 * business object. Its properties read and write straight through to the ActivityAbbreviationData
 * row held in _data. All reading, writing and deleting go through the shared
 * ActivityAbbreviationCrud instance, so property changes reach storage only when Save is called.
 * Validate gathers blocking errors and confirmation warnings into one DataValidation, and
 * DeleteValidation supplies the question to show before Delete.
 */
using System;
using Norlania.BusinessLogic;

using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using Internationalization;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.BusinessLayer.Entities
{
	public class ActivityAbbreviation : IDeletableBusinessObject, IAbbreviation
	{
		// Private fields
		private ActivityAbbreviationData _data;

		#region Constructors
		public ActivityAbbreviation()
		{
            _data = ActivityAbbreviationCrud.Instance.Create();
            // New abbreviations start with factor 1, meaning no change to the rate.
            _data.Factor.Value = 1;
		}




        /// <summary>
        /// Constructs an existing abbreviation
        /// </summary>
        /// <param name="id">The record's identifier</param>
        public ActivityAbbreviation(Guid id)
        {
            // Loads the stored row for id instead of creating one, so the factor stays as stored
            // rather than being set to 1.
            _data = ActivityAbbreviationCrud.Instance.Read(id);
        }


		// Optioneel:
		internal ActivityAbbreviation(ActivityAbbreviationData data)
		{
            // Wraps a row that was already read elsewhere, with no extra Read call and no null
            // check.
            _data = data;
		}
		#endregion

		#region Public properties
		public String Code
		{
			get
			{
				return _data.Abbreviation.Value;
			}

			set
			{
				_data.Abbreviation.Value = value;
			}
		}

		public String Name
		{
			get
			{
				return _data.Description.Value;
			}

			set
			{
				_data.Description.Value = value;
			}
		}

		public Decimal DefaultFactor
		{
			get
			{
				return _data.Factor.Value;
			}
			set
			{
				_data.Factor.Value = value;
			}
		}
		#endregion

        #region Implementatoin of IDeletableBusinessObject
		public DataValidation DeleteValidation()
		{
            DataValidation validation = new DataValidation();

            if (validation.Validation == DataValidationEnumeration.DataOK)
            {
                validation.AddMessage(Internationalization.I.T("Weet u zeker dat u afkorting '{0}' wilt verwijderen?", this.Code), DataValidationEnumeration.DataWarning);
            }

            return validation;
		}

		public void Delete()
		{
            // Deletes by the id inside _data, so no reload is needed first; the static overload
            // below does the same from a bare id without building an object.
            ActivityAbbreviationCrud.Instance.Delete(_data.RecordInformation.Id);
		}

		static public void Delete(Guid id)
		{
            ActivityAbbreviationCrud.Instance.Delete(id);
		}

		public Guid Id
		{
            get { return _data.RecordInformation.Id; }
		}

		public void Open(Guid id)
		{
			// Replaces _data entirely, so any property changes not yet saved are discarded.
			_data = ActivityAbbreviationCrud.Instance.Read(id);
		}

		public void Save()
		{
			ActivityAbbreviationCrud.Instance.Write(_data);
		}

		public void SetData(IData data)
		{
			// Casts directly: data of another type throws InvalidCastException, while null is
			// accepted and leaves _data null.
			_data = (ActivityAbbreviationData)data;
		}

		public DataValidation Validate()
		{
			// Every check below runs on its own and adds to the same result, so an empty code and
			// an empty description both appear as DataInvalid messages at once.
			DataValidation validation = new DataValidation();

            if (_data.Abbreviation.Value.Length == 0)
            {
                validation.AddMessage(I.T("U heeft geen afkorting ingevuld."), DataValidationEnumeration.DataInvalid);
            }
			
			// A space is reported as DataMissing rather than DataInvalid.
			if (_data.Abbreviation.Value.Contains(" "))
			{
				validation.AddMessage(I.T("De afkorting mag geen spatie bevatten."), DataValidationEnumeration.DataMissing);
			}

			if (_data.Description.Value.Length == 0)
			{
				validation.AddMessage(I.T("U heeft geen omschrijving ingevuld."), DataValidationEnumeration.DataInvalid);
			}

			// Factors below 0 or above 2 are allowed but each raises a warning asking for
			// confirmation.
			if (_data.Factor.Value < 0)
			{
				validation.AddMessage(I.T("Weet u zeker dat u standaard een negatieve factor wilt toepassen?"), DataValidationEnumeration.DataWarning);
			}

			if (_data.Factor.Value > 2)
			{
				validation.AddMessage(I.T("Weet u zeker dat u standaard een factor groter dan 2 wilt toepassen?"), DataValidationEnumeration.DataWarning);
			}

			// The length check runs last and adds its messages to the same result as the field
			// rules above.
			validation.ValidateMaxLength(ActivityAbbreviationCrud.Instance, _data);

			return validation;
		}
		#endregion

		public override string ToString()
		{
			// Shows the description, not the code, wherever the object is displayed as text.
			return _data.Description.Value;
		}
	}
}
