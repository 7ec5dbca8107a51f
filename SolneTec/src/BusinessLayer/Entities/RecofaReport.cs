/*
 * Business object for a numbered report covering a date range of one case, read and written
 * through RecofaReportCrud. Save and Delete each follow the database change with
 * ConsistencyTools.UpdateInsolvencyStatus. On first access through Activities, ActivitiesSorted or
 * Tijdschrijfgroepen, ResetTotals loads the activity list and the per-group time totals together
 * and caches them on the instance. The cached values stay as loaded; changing CaseId only drops
 * the cached Case. GetActivities, by contrast, reads a fresh list on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataQueryReaders;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
	public class RecofaReport : IBusinessObject
	{		
		#region inner classes
		/// <summary>
		/// TotalPreviousReport holds a group's time before BeginDate, and TotalThisPeriod its time
		/// from BeginDate through EndDate.
		/// </summary>
		public struct TijdschrijfgroepTotals
		{
			public int TotalPreviousReport;
			public int TotalThisPeriod;
		}
		#endregion	
		#region fields
		private RecofaReportData _data;
		private Dictionary<Guid, TijdschrijfgroepTotals> _tijdschrijfgroepTotals;
		private ActivityList _activities;		
		private Case _case;				
		#endregion
		#region constructors
		public RecofaReport()
		{
			_data = RecofaReportCrud.Instance.Create();
		}

		public RecofaReport(Guid id)
		{
			_data = RecofaReportCrud.Instance.Read(id);
		}

		/// <summary>
		/// Looks up the report by case and number, first among live records and then among deleted
		/// ones too. If neither lookup matches, _data is null and every member that reads it will
		/// throw.
		/// </summary>
		public RecofaReport(Guid caseId, int number)
		{
			var filter = new RecofaReportFilter();
			filter.CaseId = caseId;
			filter.Number = number;
			if (!CollectionTools<RecofaReportData>.TryGetFirst(RecofaReportCrud.Instance.ReadList(filter), out _data))
			{
				if (!CollectionTools<RecofaReportData>.TryGetFirst(RecofaReportCrud.Instance.ReadListIncludingDeletedRecords(filter), out _data))
				{
					_data = null;
				}
			}
		}

		internal RecofaReport(RecofaReportData data)
		{
			_data = data;
		}
		#endregion
		#region properties
		public Guid Id
		{
			get { return _data.RecordInformation.Id; }
		}

		/// <summary>
		/// The insolvency status update runs only after the write, and it is skipped if Write
		/// throws.
		/// </summary>
		public void Save()
		{			
			RecofaReportCrud.Instance.Write(_data);
			ConsistencyTools.UpdateInsolvencyStatus();
		}

		public void Delete()
		{
			RecofaReportCrud.Instance.Delete(Id);
			ConsistencyTools.UpdateInsolvencyStatus();
		}

		public void Open(Guid id)
		{
			_data = RecofaReportCrud.Instance.Read(id);
		}

		public void SetData(IData data)
		{
			_data = (RecofaReportData)data;
		}

		public DataValidation Validate()
		{
			var result = new DataValidation();
			result.ValidateMaxLength(RecofaReportCrud.Instance, _data);
			return result;
		}

		public DateTime BeginDate
		{
			get { return _data.BeginDate.Value; }
			set { _data.BeginDate.Value = value; }
		}

		public DateTime EndDate
		{
			get { return _data.EndDate.Value; }
			set { _data.EndDate.Value = value; }
		}
		
		public int Number
		{
			get { return _data.ReportNumber.Value; }
			set { _data.ReportNumber.Value = value; }
		}
		
		public Guid CaseId
		{
			get { return _data.CaseId.Value; }
			set
			{
				// Assigning the same case keeps the cached Case, while a different case drops it
				// so the Case property reloads it. Cached activities and totals are not dropped
				// here.
				if (_data.CaseId.Value == value) return;
				_data.CaseId.Value = value;
				_case = null;
			}
		}
		
		public Case Case
		{
			get
			{
				if (_case == null)
				{
					_case = new Case(_data.CaseId.Value);
				}

				return _case;
			}
		}
		
		public ActivityList Activities
		{
			get
			{
				ResetTotals();
				return _activities;
			}
		}

		public ICollection<Activity> ActivitiesSorted
		{
			get
			{
				ResetTotals();
				return _activities.SortedByDate;
			}
		}

		public IDictionary<Guid, TijdschrijfgroepTotals> Tijdschrijfgroepen
		{
			get
			{
				ResetTotals();
				return _tijdschrijfgroepTotals;
			}
		}
		#endregion
		#region functions
		/// <summary>
		/// Loads only on the first call: once _activities is set it returns at once, so the list
		/// and totals reflect the case and dates as they were at that first call.
		/// </summary>
		private void ResetTotals()
		{
			if (_activities != null)
			{
				return;
			}
			
			var filter = new ActivityFilter();
			filter.CaseId = _data.CaseId.Value;
			filter.FromDate = _data.BeginDate.Value;
			filter.ToDate = _data.EndDate.Value;
			filter.IsCanceled = Trivalent.Unknown;
			
			_activities = new ActivityList();
			_activities.ReadList(filter);			
			
			_tijdschrijfgroepTotals = new Dictionary<Guid, TijdschrijfgroepTotals>(10);
			// An unknown BeginDate skips the earlier-totals query, so every group ends with
			// TotalPreviousReport 0. Otherwise the query runs from an unknown start through
			// BeginDate minus one day, covering all earlier time without overlapping this period.
			if (!NorlaniaTypeConverter.IsDateUnknown(_data.BeginDate.Value))
			{
				//calculate totals up to the beginning of this report
				var totalsUpToBeginDate = SumQueries.CalculateTotalTimeTijdschrijfgroep(
					caseId: _data.CaseId.Value,
					beginDate: NorlaniaTypeConverter.DateUnknown,
					endDate: _data.BeginDate.Value.AddDays(-1)
				);
				foreach (var pair in totalsUpToBeginDate)
				{
					if (_tijdschrijfgroepTotals.ContainsKey(pair.Key))
					{
						// TijdschrijfgroepTotals is a struct, so the indexer returns a copy; the
						// copy is changed and written back, otherwise the update would be lost.
						var ts = _tijdschrijfgroepTotals[pair.Key];
						ts.TotalPreviousReport = pair.Value;
						_tijdschrijfgroepTotals[pair.Key] = ts;
					}
					else
					{
						var ts = new TijdschrijfgroepTotals();
						ts.TotalPreviousReport = pair.Value;
						ts.TotalThisPeriod = 0;
						_tijdschrijfgroepTotals.Add(pair.Key, ts);
					}
				}
			}

			//calculate this reports totals
			var totalsForThisPeriod = SumQueries.CalculateTotalTimeTijdschrijfgroep(
				caseId: _data.CaseId.Value,
				beginDate: _data.BeginDate.Value,
				endDate: _data.EndDate.Value
			);

			// Merges the period sums into the same dictionary: a group seen only before the period
			// keeps TotalThisPeriod 0, and one seen only in the period gets TotalPreviousReport 0.
			foreach (var pair in totalsForThisPeriod)
			{
				if(_tijdschrijfgroepTotals.ContainsKey(pair.Key))
				{
					var ts = _tijdschrijfgroepTotals[pair.Key];
					ts.TotalThisPeriod = pair.Value;
					_tijdschrijfgroepTotals[pair.Key] = ts;
				}
				else
				{
					var ts = new TijdschrijfgroepTotals();
					ts.TotalPreviousReport = 0;
					ts.TotalThisPeriod = pair.Value;
					_tijdschrijfgroepTotals.Add(pair.Key, ts);
				}
			}
		}

		/// <summary>
		/// Activities from the case between the begindate and enddate, inclusive.
		/// </summary>
		/// <returns></returns>
		public ActivityList GetActivities()
		{
			// Uses the same filter as ResetTotals but builds a new list each time and leaves the
			// cached activities and totals untouched.
			var af = new ActivityFilter();
			af.CaseId = _data.CaseId.Value;
			af.FromDate = _data.BeginDate.Value;
			af.ToDate = _data.EndDate.Value;
			af.IsCanceled = Trivalent.Unknown;
			var list = new ActivityList();
			list.ReadList(af);

			return list;
		}

		public static RecofaReport GetReportByDateAndCase(DateTime activityDate, Guid caseId)
		{
			var list = new RecofaReportList();
			list.ReadList(
				new RecofaReportFilter()
				{
					CaseId = caseId,
					ActivityDate = activityDate
				}
			);


			// Returns the first report the filter yields, or null when it yields none.
			return list.Count > 0 ? list.First() : null;
		}
		#endregion		
	}
}
