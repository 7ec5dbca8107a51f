/*
 * Wraps an office-costs percentage record, tied to a fee policy and a start date, that is created,
 * read, written and deleted through OfficeCostsCrud. Validate combines a database check that no
 * other live percentage of the same policy starts on the same date with warnings for unusual
 * percentage values and a max-length check. DeleteValidation warns when removing a percentage that
 * has already taken effect. Save writes without calling Validate, so the checks only happen when a
 * caller runs them.
 */
using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Internationalization;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
	public class OfficeCostsPercentage : IBusinessObject, IDeletableBusinessObject
	{
		private OfficeCostsData _data;

		#region constructors
		public OfficeCostsPercentage()
		{
			_data = OfficeCostsCrud.Instance.Create();
		}
		public OfficeCostsPercentage(Guid id)
		{
			_data = OfficeCostsCrud.Instance.Read(id);
		}
		internal OfficeCostsPercentage(OfficeCostsData data)
		{
			_data = data;
		}
		/// <summary>
		/// A null passes the cast, but an IData of another type throws InvalidCastException here.
		/// </summary>
		internal OfficeCostsPercentage(IData data)
		{
			_data = (OfficeCostsData)data;
		}
		#endregion
		#region properties
		public decimal Percentage
		{
			get { return _data.Percentage.Value; }
			set { _data.Percentage.Value = value; }
		}

		public DateTime StartDate
		{
			get { return _data.StartDate.Value; }
			set { _data.StartDate.Value = value; }
		}

		public Guid FeePolicyId
		{
			get { return _data.FeePolicyId.Value; }
			set { _data.FeePolicyId.Value = value; }
		}
		#endregion
		#region behaviour
		public void Delete()
		{			
			OfficeCostsCrud.Instance.Delete(Id);
		}
		public Guid Id
		{
			get { return _data.RecordInformation.Id; }
		}

		public void Open(Guid id)
		{
			_data = OfficeCostsCrud.Instance.Read(id);
		}

		public void Save()
		{
			OfficeCostsCrud.Instance.Write(_data);
		}

		public void SetData(IData data)
		{
			_data = (OfficeCostsData)data;
		}

		public DataValidation Validate()
		{
			var result = new DataValidation();
			// This is an error rather than a warning, because two percentages for one policy on
			// the same date would be ambiguous.
			if (!CheckStartDate())
			{
				result.AddMessage(
					I.T("U kunt voor dezelfde datum geen verschillende percentages instellen."),
					DataValidationEnumeration.DataInvalid
				);
			}

			if (_data.Percentage.Value < 0)
			{
				result.AddMessage(
					I.T("Weet u heel zeker dat u een negatief percentage wenst in te voeren?"),
					DataValidationEnumeration.DataWarning
				);
			}

			// A value of exactly 0 gets only this warning, since the negative and above-10% checks
			// both exclude it.
			if (_data.Percentage.Value == 0)
			{
				result.AddMessage(
					I.T("Weet u heel zeker dat u 0% bedoelt? Dit zal de kantoorkosten-functie uitschakelen."),
					DataValidationEnumeration.DataWarning
				);
			}

			// The percentage is held as a fraction, so 0.1 stands for 10%; for example 0.06 passes
			// silently while 0.12 adds this warning.
			if (_data.Percentage.Value > (decimal)0.1)
			{
				result.AddMessage(
					I.T("Weet u heel zeker dat u een percentage van boven de 10% wenst? Gebruikelijke percentages zijn 5% en 6%."),
					DataValidationEnumeration.DataWarning
				);
			}
			result.ValidateMaxLength(OfficeCostsCrud.Instance, _data);
			return result;
		}

		/// <summary>
		/// Returns true when no other non-deleted record of the same fee policy has exactly this
		/// start date; any matching row makes it false.
		/// </summary>
		private bool CheckStartDate()
		{
			using(var sql = DataCommandFactory.Instance.GetSelectDataCommand())
			{
				sql.TableName = OfficeCostsCrud.Instance.TableName;
				sql.AddField("OfficeCostsGUID");
				sql.Where.AddWhere("OfficeCostsIsDeleted", false);
				sql.Where.AddWhere("OfficeCostsPolicyGUID", _data.FeePolicyId.Value);
				sql.Where.AddWhere("OfficeCostsStartDate", _data.StartDate.Value);
				// Excluding the record's own Id keeps an already saved percentage from clashing
				// with itself when it is validated again.
				sql.Where.AddWhere("OfficeCostsGUID", Id,  DbFieldComparer.NotEqualTo);
				sql.Execute();
				if (sql.Read())
				{
					// found one, so start date is not unique
					return false;
				}

				return true;
			}
		}
		public DataValidation DeleteValidation()
		{
			var result = new DataValidation();
			// DateTime.Today is midnight of the current day, so a start date of today does not
			// warn; only earlier start dates do.
			if (_data.StartDate.Value < System.DateTime.Today)
			{
				result.AddMessage(
					I.T("Dit percentage is in het verleden in gegaan en mogelijk reeds gebruikt. Weet u zeker dat u het oude percentage wenst te verwijderen?"),
					DataValidationEnumeration.DataWarning
				);
			}
			return result;
		}

		/// <summary>
		/// Deletes by id without loading the record and without running DeleteValidation.
		/// </summary>
		public static void Delete(Guid percentageId)
		{
			OfficeCostsCrud.Instance.Delete(percentageId);
		}
		#endregion

	}
}
