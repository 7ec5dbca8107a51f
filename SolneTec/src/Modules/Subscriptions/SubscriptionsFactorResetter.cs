/*
 * Recalculates the subscription factor of activities on subscription cases so that minutes covered
 * by a period's bundle are marked as covered. Cases that are not archived and have a subscription
 * fee policy are read first. For each case, the activities of its previous and current period are
 * then walked in date and day order, using up the bundle. The factor is 0 while an activity fits
 * in the minutes left, the uncovered share where it crosses the limit, and 1 once no minutes
 * remain. Only changed factors are written, and all of this runs in one transaction on
 * DataCommandFactory.Instance.
 */
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.Modules.Subscriptions
{
	public class SubscriptionsFactorResetter
	{
		private SubscriptionsCalculator _subscriptionsCalculator = new SubscriptionsCalculator();

		/// <summary>
		/// Any exception rolls back every factor update made so far and is rethrown, so either
		/// every case is corrected or none is.
		/// </summary>
		public void CorrectActivityFactors()
		{
			DataCommandFactory.Instance.BeginTransaction();
			try
			{
				// The subscription list is fully read and its select disposed before the first
				// update runs.
				List<Subscription> subscriptions = ReadSubscriptions();
				foreach (Subscription subscription in subscriptions)
				{
					CorrectActivityFactorsForCase(subscription);
				}
				DataCommandFactory.Instance.CommitTransaction();
			}
			catch
			{
				DataCommandFactory.Instance.RollbackTransaction();
				throw;
			}
		}

		private IDbSelectCommand GetSelectSubscriptionCaseIds()
		{
			IDbSelectCommand selectCase = DataCommandFactory.Instance.GetSelectDataCommand();
			selectCase.TableName = "Cases";
			selectCase.AddInnerJoin("FeePolicies", "CasesFeePolicyGUID", "FeePoliciesGUID", false);
			selectCase.AddField("CasesGUID");
			selectCase.AddField("CasesStartDateSubscription");
			selectCase.AddField("FeePoliciesBundleMinutes");
			selectCase.AddField("FeePoliciesType");
			// Keeps only cases whose policy type is one of FeePolicyType.Subscriptions, compared
			// by their base values.
			selectCase.Where.AddWhere("FeePoliciesType", FeePolicyType.Subscriptions.Select(policyType => policyType.GetBaseValue()));
			selectCase.Where.AddWhere("CasesPhase", CasePhase.PhaseArchive, DbFieldComparer.NotEqualTo);
			return selectCase;
		}

		private void CorrectActivityFactorsForCase(Subscription subscription)
		{
			// Only the previous and current periods are corrected, and each starts again from the
			// full bundle; activities in older periods keep their factors.
			Period previous = _subscriptionsCalculator.GetPreviousPeriod(subscription.FeePolicyType, subscription.Start);
			Period current = _subscriptionsCalculator.GetCurrentPeriod(subscription.FeePolicyType, subscription.Start);
			CorrectActivityFactorsForPeriod(subscription.CaseId, previous, subscription.MinutesInBundle);
			CorrectActivityFactorsForPeriod(subscription.CaseId, current, subscription.MinutesInBundle);
		}

		/// <summary>
		/// Example with a 60-minute bundle and activities of 30, 45 and 20 minutes in order. 30
		/// &lt; 60 gives 0 and leaves 30. 45 is not below 30, so it gets 1 - 30/45 ≈ 0.333 and
		/// leaves -15. 20 then gets 1.
		/// </summary>
		private void CorrectActivityFactorsForPeriod(Guid caseId, Period period, int minutesInBundle)
		{
			List<Activity> activities = ReadActivities(caseId, period);
			int minutesLeft = minutesInBundle;
			foreach (Activity activity in activities.OrderBy(act => act.Date).ThenBy(act => act.DayOrder))
			{
				int minutesThisActivity = activity.Duration;
				// The test is strict, so an activity exactly equal to the minutes left falls to
				// the next branch, where 1 - n/n gives 0 as well.
				if (minutesThisActivity < minutesLeft)
				{
					SetFactor(activity, 0);
				}
				else if (minutesLeft > 0)
				{
					// Division by zero cannot occur here, because this branch needs duration ≥
					// minutesLeft > 0.
					decimal factor = 1 - (decimal)minutesLeft / minutesThisActivity;
					SetFactor(activity, factor);
				}
				else
				{
					SetFactor(activity, 1);
				}
				// minutesLeft goes negative once the bundle is used up, which sends every later
				// activity to the factor-1 branch.
				minutesLeft -= minutesThisActivity;
			}
		}

		private void SetFactor(Activity activity, decimal newFactor)
		{
			// Skips the database write when the stored factor already equals the new one; decimal
			// equality ignores scale, so 0.50 equals 0.5.
			if (activity.Factor == newFactor)
			{
				return;
			}
			using (IDbUpdateCommand updateFactor = GetUpdateFactor(activity.Id, newFactor))
			{
				updateFactor.Execute();
			}
		}

		private IDbUpdateCommand GetUpdateFactor(Guid activityId, decimal newFactor)
		{
			IDbUpdateCommand updateActivity = DataCommandFactory.Instance.GetUpdateDataCommand();
			updateActivity.TableName = "Activities";
			updateActivity.AddValue("ActivitiesSubscriptionFactor", newFactor);
			updateActivity.Where.AddWhere("ActivitiesGUID", activityId);
			return updateActivity;
		}

		private List<Activity> ReadActivities(Guid caseId, Period period)
		{
			List<Activity> result = new List<Activity>();
			using (IDbSelectCommand selectActivities = GetSelectActivitiesInPeriod(caseId, period))
			{
				selectActivities.Execute();
				while (selectActivities.Read())
				{
					result.Add(ReadActivity(selectActivities));
				}
			}
			return result;
		}

		private IDbSelectCommand GetSelectActivitiesInPeriod(Guid caseId, Period period)
		{
			IDbSelectCommand selectActivity = DataCommandFactory.Instance.GetSelectDataCommand();
			selectActivity.TableName = "Activities";
			selectActivity.Where.AddWhere("ActivitiesCaseGUID", caseId);
			selectActivity.Where.AddWhere("ActivitiesIsDeleted", false);
			selectActivity.Where.AddWhereBetween("ActivitiesDate", period.StartDate, period.EndDate);
			selectActivity.AddField("ActivitiesGUID");
			selectActivity.AddField("ActivitiesDate");
			selectActivity.AddField("ActivitiesDayOrder");
			selectActivity.AddField("ActivitiesIsBilled");
			selectActivity.AddField("ActivitiesSubscriptionFactor");
			selectActivity.AddField("ActivitiesDuration");
			return selectActivity;
		}

		private Activity ReadActivity(IDbSelectCommand select)
		{
			return new Activity
			{
				Id = select.GetGuid("ActivitiesGUID"),
				Date = select.GetDateTime("ActivitiesDate"),
				DayOrder = select.GetInteger("ActivitiesDayOrder"),
				IsBilled = select.GetDecimal("ActivitiesIsBilled"),
				Factor = select.GetDecimal("ActivitiesSubscriptionFactor"),
				Duration = select.GetInteger("ActivitiesDuration")
			};
		}

		private List<Subscription> ReadSubscriptions()
		{
			List<Subscription> result = new List<Subscription>();
			using (IDbSelectCommand selectCaseIds = GetSelectSubscriptionCaseIds())
			{
				selectCaseIds.Execute();
				while (selectCaseIds.Read())
				{
					result.Add(ReadSubscription(selectCaseIds));
				}
			}
			return result;
		}
		private Subscription ReadSubscription(IDbSelectCommand select)
		{
			return new Subscription
			{
				CaseId = select.GetGuid("CasesGUID"),
				Start = select.GetDateTime("CasesStartDateSubscription"),
				MinutesInBundle = select.GetInteger("FeePoliciesBundleMinutes"),
				FeePolicyType = FeePolicyType.GetByDbValue(select.GetInteger("FeePoliciesType"))
			};
		}

		/// <summary>
		/// Plain row holders filled by ReadActivity and ReadSubscription; they live only for one
		/// run.
		/// </summary>
		private class Activity
		{
			public Guid Id;
			public DateTime Date;
			public int DayOrder;
			public decimal IsBilled;
			public decimal Factor;
			public int Duration;
		}

		private class Subscription
		{
			public Guid CaseId;
			public DateTime Start;
			public int MinutesInBundle;
			public FeePolicyType FeePolicyType;
		}
	}
}
