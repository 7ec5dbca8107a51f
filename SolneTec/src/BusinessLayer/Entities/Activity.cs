/*
 * Represents one time entry. Every persisted value lives in an ActivityData record obtained from
 * ActivityCrud, and the properties read and write that record directly. The employee, the tag list
 * and the client relationships are loaded on first use and cached on the instance, while the
 * report number is queried again on every read. Validate and DeleteValidation only build
 * DataValidation results. Save also logs each newly inserted entry in the recent-activity table,
 * and AddTag and RemoveTag write tag links to their own table at once, apart from Save.
 */
using SolneTec.DatabaseLayer.DataTypes;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.DatabaseLayer.DataQueryReaders;
using Norlania.DataAccess;
using Internationalization;

namespace SolneTec.BusinessLayer.Entities
{
	public class Activity : ActivityOrDisbursement<ActivityClient>, IActivity, ITaggable, IHasMemo
	{
		private ActivityData _data;
		/// <summary>
		/// Cache for the Employee property. It is cleared when EmployeeId is set and filled either
		/// by the Employee getter or by SetEmployeeData.
		/// </summary>
		private Employee _employee;
		/// <summary>
		/// Filled on the first GetAllTags call and reused after that. AddTag and RemoveTag write
		/// links to the table but do not change this list.
		/// </summary>
		private List<Tag> _tagsList;
		/// <summary>
		/// Free text held only on this instance. Nothing here reads it from the tag tables or
		/// writes it to them.
		/// </summary>
		private string _tags;

		/// <summary>
		/// The setter casts whatever is assigned to ActivityData, so assigning any other
		/// IActivityOrDisbursementData type throws InvalidCastException.
		/// </summary>
		protected override IActivityOrDisbursementData Data
		{
			get { return _data; }
			set { _data = (ActivityData)value; }
		}

		public Activity()
		{
			_data = ActivityCrud.Instance.Create();
			// A new entry starts at factor 1, so BillableDuration equals Duration until the factor
			// changes. It also starts with an open insolvency status.
			_data.Factor.Value = 1;
			_data.InsolvencyStatus.Value = ActivityInsolvencyStatus.InsolvencyStatusOpen;

			var now = DateTime.Now;
			// DayOrder defaults to the number of seconds since midnight at creation, so entries
			// made on one day sort by the time they were created. At 14:30:15 it is 3600*14 +
			// 60*30 + 15 = 52215.
			_data.DayOrder.Value = 3600 * now.Hour + 60 * now.Minute + now.Second;
			_crud = ActivityCrud.Instance;
		}

		public Activity(Guid id)
		{
			_data = ActivityCrud.Instance.Read(id);
			_crud = ActivityCrud.Instance;
		}

		/// <summary>
		/// Wraps a record that has already been read, so no further database read is made.
		/// Undefined also uses this constructor.
		/// </summary>
		internal Activity(ActivityData data)
		{
			_data = data;
			_crud = ActivityCrud.Instance;
		}

		public Employee Employee
		{
			get
			{
				// An empty id means there is no employee, so no lookup is made. This check runs
				// before the cache is consulted, so clearing the id through the setter makes the
				// getter return null.
				if (_data.EmployeeId.Value == Guid.Empty)
				{
					return null;
				}
				// Loads the employee by id on first access and keeps it for later reads.
				return _employee ?? (_employee = new Employee(_data.EmployeeId.Value));
			}
			set
			{
				if (value == null)
				{
					_data.EmployeeId.Value = Guid.Empty;
					return;
				}
				_data.EmployeeId.Value = value.Id;
				_employee = value;
			}
		}

		public Guid EmployeeId
		{
			get { return _data.EmployeeId.Value; }
			set
			{
				_data.EmployeeId.Value = value;
				// Drops the cached employee so that the next Employee read loads the one matching
				// the new id.
				_employee = null;
			}
		}

		public int RecofaReport
		{
			get
			{
				// This value is not cached. Each read queries the report number for this entry's
				// date and case.
				return RecofaReportCrud.Instance.ReportNumberOfDayAndCase(_data.Date.Value, _data.CaseId.Value);
			}
		}

		internal void SetEmployeeData(EmployeeData data)
		{
			// The given record must belong to the current EmployeeId. On a mismatch an
			// IxmemexException is thrown and the cache is left unchanged; on a match the employee
			// is attached without a second read.
			if (_data.EmployeeId.Value != data.RecordInformation.Id)
			{
				throw new IxmemexException("Wrong employee data." + Environment.NewLine +
				                         "Expected identifier: " + _data.EmployeeId.Value + Environment.NewLine +
				                         "Given identifier: " + data.RecordInformation.Id,
				    "Er is geprobeerd een zaak te laden in de tijdregel die niet gekoppeld is aan de tijdregel.");
			}

			_employee = new Employee(data);
		}

		public int Duration
		{
			get { return _data.Duration.Value; }
			set { _data.Duration.Value = value; }
		}

		public decimal Factor
		{
			get { return _data.Factor.Value; }
			set { _data.Factor.Value = value; }
		}

		/// <summary>
		/// Math.Round on a decimal rounds halves to the even integer. For example, 45 minutes at
		/// factor 1.5 gives 67.5, which becomes 68, while 15 minutes at 1.5 gives 22.5, which
		/// becomes 22.
		/// </summary>
		public int BillableDuration => (int)Math.Round(Duration * Factor);

		public Guid TijdschrijfgroepId
		{
			get { return _data.TijdschrijfgroepId.Value; }
			set { _data.TijdschrijfgroepId.Value = value; }
		}

		public string Destination
		{
			get { return _data.Destination.Value; }
			set { _data.Destination.Value = value; }
		}

		public int Distance
		{
			get { return _data.Distance.Value; }
			set { _data.Distance.Value = value; }
		}

		public ActivityInsolvencyStatus InsolvencyStatus
		{
			get { return _data.InsolvencyStatus.Value; }
			set { _data.InsolvencyStatus.Value = value; }
		}

		public string Memo
		{
			get { return _data.Memo.Value; }
			set { _data.Memo.Value = value; }
		}

		public int DayOrder
		{
			get { return _data.DayOrder.Value; }
			set { _data.DayOrder.Value = value; }
		}

		public string Name
		{
			get { return Description; }
		}

		public override DataValidation Validate()
		{
            // Adds entry-specific checks to the base result. A missing employee or a duration of
            // zero or less makes the result invalid. A negative factor, a factor above 2, a
            // duration above 600 minutes or an insolvency case without a TijdschrijfgroepId only
            // adds a warning. A factor of exactly 2 or a duration of exactly 600 passes.
            var result = base.Validate();

            if (_data.EmployeeId.Value == Guid.Empty)
            {
                result.AddMessage(I.T("U heeft geen advocaat aan de tijdregel toegewezen."), DataValidationEnumeration.DataInvalid);
            }

            if (_data.Factor.Value < 0)
            {
                result.AddMessage(I.T("U heeft een ongeldige factor ingevoerd. De factor kan niet negatief zijn."), DataValidationEnumeration.DataWarning);
            }

            if (_data.Factor.Value > 2)
            {
                result.AddMessage(I.T("Weet u zeker dat u deze tijdregel tegen factor {0} wilt declareren.", _data.Factor.Value.ToString()), DataValidationEnumeration.DataWarning);
            }

            if (_data.Duration.Value <= 0)
            {
                result.AddMessage(I.T("U heeft een tijdsduur van 0 minuten of minder opgegeven."), DataValidationEnumeration.DataInvalid);
            }

            if (_data.Duration.Value > 600)
            {
                result.AddMessage(I.T("U heeft een tijdsduur van meer dan 600 minuten opgegeven.") + Environment.NewLine +
                                  I.T("Weet u zeker dat u meer dan 10 uur wilt schrijven?"), DataValidationEnumeration.DataWarning);
            }

            // When Case is null, the null-conditional makes the comparison false, so no warning is
            // added.
            if (Case?.CaseType == CaseType.Insolvency && _data.TijdschrijfgroepId.Value == Guid.Empty)
            {
                result.AddMessage(I.T("U schrijft tijd in een insolventie-dossier en u heeft geen tijdschrijfgroep ingevuld.") + Environment.NewLine +
                                  I.T("Weet u zeker dat u deze tijdregel zonder tijdschrijfgroep wilt wegschrijven?"), DataValidationEnumeration.DataWarning);
            }

			return result;
		}

		public DataValidation DeleteValidation()
		{
			var result = new DataValidation();
			// A billed share above 0.005 adds a warning. The confirmation question below is added
			// only if the result still reports DataOK after this check.
			if (PercentageIsBilled > 0.005M)
			{
				result.AddMessage(I.T("Deze tijdregel '{0}' is reeds voor een deel gedeclareerd. U kunt deze dus niet verwijderen.", Description), DataValidationEnumeration.DataWarning);
			}

			if (result.Validation == DataValidationEnumeration.DataOK)
			{
				result.AddMessage(I.T("Weet u zeker dat u deze tijdregel '{0}' wilt verwijderen?", Description), DataValidationEnumeration.DataWarning);
			}
			return result;
		}

		public static void Delete(Guid id)
		{
			ActivityCrud.Instance.Delete(id);
		}

		public override void Save()
		{
			// Read before base.Save, so the test reflects the record's state from before the
			// write.
			bool isNew = _data.RecordInformation.NewData;
			base.Save();

			if (isNew)
			{
				// Each newly inserted entry gets one recent-activity row holding the current time
				// in ticks, the entry's id and the configured user name. Saving an existing entry
				// adds no row.
				var recentActivityData = RecentActivityCrud.Instance.Create();
				recentActivityData.InputTime.Value = DateTime.Now.Ticks;
				recentActivityData.ActivityId.Value = _data.RecordInformation.Id;
				recentActivityData.UserName.Value = Configuration.Instance.UserName;
				RecentActivityCrud.Instance.Write(recentActivityData);
			}
		}

		protected override void InitRelationships()
		{
			// Relationships are read at most once per instance. Later calls keep the set that was
			// already loaded.
			if (_relationships != null)
			{
				return;
			}

			InitRelationships(ActivityClientAndRelationshipReader.Instance.GetClientsByActivityId(Id));
		}

		public void AddTag(Tag tag)
		{
            // Skips the write when a link for this tag and entry already exists, so repeated calls
            // still leave a single link.
            var existing = ActivityTagCrud.Instance.ReadList(new ActivityTagFilter() { TagId = tag.Id, ActivityId = Id });
            if (existing.Count > 0)
            {
                return;
            }

            var found = ActivityTagCrud.Instance.Create();
            found.TagId.Value = tag.Id;
            found.ActivityId.Value = Id;
            ActivityTagCrud.Instance.Write(found);
		}

		public void RemoveTag(Tag tag)
		{
            // Deletes every link for this tag and entry, so duplicate links are removed as well.
            // If nothing matches, nothing happens.
            var found = ActivityTagCrud.Instance.ReadList(new ActivityTagFilter()
            {
                TagId = tag.Id,
                ActivityId = Id
            });

            foreach (var activityTag in found)
            {
                ActivityTagCrud.Instance.Delete(activityTag.RecordInformation.Id);
            }
		}

		public System.Collections.Generic.ICollection<Tag> GetAllTags()
		{
			if (_tagsList == null)
			{
				_tagsList = new List<Tag>();
				var foundTags = ActivityTagCrud.Instance.ReadList(new ActivityTagFilter() { ActivityId = Id });
				foreach (var tag in foundTags)
				{
					// Each link yields a new Tag built from its id. The list therefore holds
					// separate objects, which is why ContainsTag compares by Id.
					_tagsList.Add(new Tag(tag.TagId.Value));
				}
			}

			return _tagsList;
		}

		public bool ContainsTag(Tag tag)
		{
			foreach (var activityTag in GetAllTags())
			{
				if (activityTag.Id == tag.Id)
				{
					return true;
				}
			}

			return false;
		}

		public string Tags
		{
			get { return _tags; }
			set { _tags = value; }
		}

		private static Activity _undefined;
		public static Activity Undefined
		{
			get
			{
				// Built once, on first access, from a record with an empty id and a
				// DateTime.MinValue date, without going through ActivityCrud.Create. The same
				// instance is then shared by every caller.
				return _undefined ?? (_undefined =
					new Activity(new ActivityData()
					{
						RecordInformation = {Id = Guid.Empty},
						Date = {Value = DateTime.MinValue}
					}));
			}
		}
	}
}
