/*
 * Wraps one hourly rate record from HourRateCrud, which holds the fee, the start date, the policy
 * and the employee for that rate. The constructors, Open and SetData choose the wrapped record,
 * Save writes it and Delete removes it by id. Validate reports problems without changing any data.
 */
using System;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using Norlania.Library.Converters;
using Internationalization;

namespace SolneTec.BusinessLayer.Entities
{
	public class HourRate : IBusinessObject
	{
		private HourRateData _data;

		public HourRate()
		{
			_data = HourRateCrud.Instance.Create();
		}

		public HourRate(Guid id)
		{
			_data = HourRateCrud.Instance.Read(id);
		}

		internal HourRate(HourRateData data)
		{
			_data = data;
		}

		public Guid Id
		{
			get { return _data.RecordInformation.Id; }
		}

		public Guid PolicyId
		{
			get { return _data.PolicyId.Value; }
			set { _data.PolicyId.Value = value; }
		}

		public Guid EmployeeId
		{
			get { return _data.EmployeeId.Value; }
			set { _data.EmployeeId.Value = value; }
		}

		public DateTime StartDate
		{
			get { return _data.StartDate.Value; }
			set { _data.StartDate.Value = value; }
		}

		public decimal HourFee
		{
			get { return _data.HourFee.Value; }
			set { _data.HourFee.Value = value; }
		}

		public static void Delete(Guid id)
		{
			HourRateCrud.Instance.Delete(id);
		}

		public void Delete()
		{
			// Uses the current record's id, so after Open this deletes the reopened record.
			HourRateCrud.Instance.Delete(Id);
		}

		public void Open(Guid id)
		{
			_data = HourRateCrud.Instance.Read(id);
		}

		public void Save()
		{
			HourRateCrud.Instance.Write(_data);
		}

		public void SetData(IData data)
		{
			// The type pattern rejects both null and any other record type with an
			// ArgumentException, leaving the current record in place.
			if (!(data is HourRateData hourRateData))
			{
				throw new ArgumentException("Argument is null or of the wrong type.", nameof(data));
			}
			_data = hourRateData;
		}

		public DataValidation Validate()
		{
			var result = new DataValidation();
			// A negative fee only adds a warning, and a zero fee passes. An unknown start date or
			// an empty PolicyId makes the result invalid, and field lengths are checked last.
			// EmployeeId is not checked at all.
			if (_data.HourFee.Value < 0M)
			{
				result.AddMessage(I.T("Het uurtarief is negatief."), DataValidationEnumeration.DataWarning);
			}

			if (NorlaniaTypeConverter.IsDateUnknown(_data.StartDate.Value))
			{
				result.AddMessage(I.T("U heeft geen ingangsdatum opgegeven"), DataValidationEnumeration.DataInvalid);
			}

			if (_data.PolicyId.Value.Equals(Guid.Empty))
			{
				result.AddMessage(I.T("Er is niet aangegeven tot welk tariefbeleid dit tarief behoord."), DataValidationEnumeration.DataInvalid);
			}

			result.ValidateMaxLength(HourRateCrud.Instance, _data);
			return result;
		}
	}
}
