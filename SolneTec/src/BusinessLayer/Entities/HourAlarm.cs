using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.DataTypes;
using Internationalization;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
	public class HourAlarm : IBusinessObject
	{
		private HourAlarmData _data;

		#region constructors

		/// <summary>
		/// Creates a new HourAlarm
		/// </summary>
		public HourAlarm()
		{
			_data = HourAlarmCrud.Instance.Create();
			// New alarms start as not yet shown.
			_data.IsShown.Value = false;
		}

		/// <summary>
		/// Creates a new HourAlarm based on its Id
		/// </summary>
		/// <param name="id">Id of the hour alarm</param>
		public HourAlarm(Guid id)
		{
			_data = HourAlarmCrud.Instance.Read(id);
		}

		/// <summary>
		/// Creates a new HourAlarm based on an HourAlarmData object.
		/// This contructor is made internal to ensure that other applications can't instantiate the HourAlarm bypassing the CRUD
		/// </summary>
		/// <param name="data">The HourAlarmData object</param>
		internal HourAlarm(HourAlarmData data)
		{
			// Goes through SetData so the cast to HourAlarmData happens in one place.
			SetData(data);
		}

		#endregion

		#region interface properties

		public string Message
		{
			get { return _data.Message.Value; }
			set { _data.Message.Value = value; }
		}

		public string AlarmMessage
		{
			get
			{
				var hours = Hours.ToString("0.0");
				var salary = GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(Salary);
				// The pattern "this is var alarm" always matches, so the checks below always run;
				// an alarm with neither positive Hours nor positive Salary falls through to the
				// fallback text.
				if(this is var alarm)
				{
					// Hourly takes precedence: IsSalaryBased requires Hours <= 0, so both kinds
					// can never hold at once.
					if (alarm.IsHourlyBased && alarm.HasStartDate)
						return I.T("Urengrens {0} uur per {1} overschreden.", hours, StartDate);
					if (alarm.IsHourlyBased && !alarm.HasStartDate)
						return I.T("Urengrens {0} uur overschreden.", hours);

					if (alarm.IsSalaryBased && alarm.HasStartDate)
						return I.T("Honorarium {0} per {1} overschreden.", salary, StartDate);
					if (alarm.IsSalaryBased && !alarm.HasStartDate)
						return I.T("Honorarium {0} overschreden.", salary);

				}
				return "Invalid HourAlarm";
			}
		}

		public string ShortString
		{
			get
			{
				var hours = Hours.ToString("0.0");
				var salary = GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(Salary);
				if(this is var alarm)
				{
					if (alarm.IsHourlyBased && alarm.HasStartDate)
						return I.T("{0} uur per {1}", hours, StartDate);
					if (alarm.IsHourlyBased && !alarm.HasStartDate)
						return I.T("{0} uur", hours);

					if (alarm.IsSalaryBased && alarm.HasStartDate)
						return I.T("{0} per {1}", salary, StartDate);
					if (alarm.IsSalaryBased && !alarm.HasStartDate)
						return salary;

				}
				return "Invalid HourAlarm";
			}
		}

		public Guid CaseId
		{
			get { return _data.CaseId.Value; }
			set { _data.CaseId.Value = value; }
		}

		public decimal Hours
		{
			get { return _data.Hours.Value; }
			set { _data.Hours.Value = value; }
		}
		
		public bool IsShown
		{
			get { return _data.IsShown.Value; }
			set { _data.IsShown.Value = value; }
		}

		public decimal Salary
		{
			get { return _data.Salary.Value; }
			set { _data.Salary.Value = value; }
		}

		public DateTime StartDate
		{
			get { return _data.StartDate.Value; }
			set { _data.StartDate.Value = value; }
		}

		public bool IsSalaryBased
		{
			get
			{
				// Salary only counts when no hour limit is set. Example: Hours 0 and Salary 1000
				// is salary based; Hours 10 and Salary 1000 is hourly based.
				return (Hours <= 0 && Salary > 0);
			}
		}

		public bool IsHourlyBased
		{
			get
			{
				return Hours > 0;
			}
		}

		public bool HasStartDate
		{
			// A start date that DateTools does not accept as valid is treated as absent, so the
			// texts leave out the "per" date part.
			get { return DateTools.ValidDate(StartDate); }
		}

		public static void Delete(Guid id)
		{
			HourAlarmCrud.Instance.Delete(id);
		}

		public void Delete()
		{
			// Does nothing when no data was loaded, so a failed read does not turn into a delete
			// call.
			if (_data == null) return;
			HourAlarmCrud.Instance.Delete(Id);
		}

		/// <summary>
		/// Gets the unique id of the this item
		/// </summary>
		public Guid Id
		{
			get { return _data.RecordInformation.Id; }
		}
		#endregion

		#region interface methods

		/// <summary>
		/// Opens the item from the database
		/// </summary>
		/// <param name="id">The id of the item</param>
		public void Open(Guid id)
		{
			_data = HourAlarmCrud.Instance.Read(id);
		}

		/// <summary>
		/// Saves the item within the database
		/// </summary>
		public void Save()
		{
			HourAlarmCrud.Instance.Write(_data);
		}

		public void SetData(IData data)
		{
			_data = (HourAlarmData) data;
		}

		public DataValidation Validate()
		{
			var result = new DataValidation();
			result.ValidateMaxLength(HourAlarmCrud.Instance, _data);
			return result;
		}
		#endregion
	}
}
