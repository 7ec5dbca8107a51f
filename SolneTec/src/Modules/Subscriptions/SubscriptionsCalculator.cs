namespace SolneTec.Modules.Subscriptions
{
	using Norlania.Library.DataTypes;

	using System;

	using FeePolicyType = DatabaseLayer.Enumerations.FeePolicyType;

	public class SubscriptionsCalculator
	{
		public Period GetCurrentPeriod(FeePolicyType feePolicyType, DateTime startSubscription)
		{
			var startCurrentPeriod = GetStartCurrentPeriod(feePolicyType, startSubscription);
			// A period lasts NumberOfMonthsInSubscription months minus one day, counted from the
			// subscription's own day. For a monthly policy starting on the 15th, it runs to the 14th
			// of the next month; one starting on the 31st runs from 30 November to 30 December.
			var endCurrentPeriod = startSubscription.AddMonths(MonthsSinceStart(startSubscription, startCurrentPeriod) + feePolicyType.NumberOfMonthsInSubscription).AddDays(-1);
			return new Period(startCurrentPeriod, endCurrentPeriod);
		}

		public Period GetPreviousPeriod(FeePolicyType feePolicyType, DateTime startSubscription)
		{
			// The previous period starts one full subscription length before the current one, on the
			// subscription's own day, and ends the day before the current one.
			var startCurrentPeriod = GetStartCurrentPeriod(feePolicyType, startSubscription);
			var startPreviousPeriod = startSubscription.AddMonths(MonthsSinceStart(startSubscription, startCurrentPeriod) - feePolicyType.NumberOfMonthsInSubscription);
			var endPreviousPeriod = startCurrentPeriod.AddDays(-1);
			return new Period(startPreviousPeriod, endPreviousPeriod);
		}

		public DateTime GetStartCurrentPeriod(FeePolicyType feePolicyType, DateTime startSubscription)
		{
			if (feePolicyType == FeePolicyType.MonthlySubscription)
			{
				return GetStartCurrentMonthlyPeriod(startSubscription);
			}

			if (feePolicyType == FeePolicyType.QuarterlySubscription)
			{
				return GetStartCurrentQuarterlyPeriod(startSubscription);
			}

			if (feePolicyType == FeePolicyType.YearlySubscription)
			{
				return GetStartCurrentYearlyPeriod(startSubscription);
			}

			// Only the monthly, quarterly and yearly policies are supported; any other throws.
			throw new ArgumentException("Subscriptions.GetStartCurrentPeriod:", nameof(feePolicyType));
		}

		private static int MonthsSinceStart(DateTime startSubscription, DateTime startPeriod)
		{
			return (startPeriod.Year - startSubscription.Year) * 12 + startPeriod.Month - startSubscription.Month;
		}

		private DateTime GetStartCurrentMonthlyPeriod(DateTime startSubscription)
		{
			var day = startSubscription.Day;
			var today = DateTime.Today;

			// A day not after today's day always exists in the current month. On the month's last
			// day a later day is clamped to it: a start on the 31st begins a period on 30 April.
			if (day <= today.Day || today.Day == DateTime.DaysInMonth(today.Year, today.Month))
				return new DateTime(today.Year, today.Month, Math.Min(day, today.Day));

			var previousMonth = today.AddMonths(-1);
			// Clamps to the previous month's length. For example, day 31 becomes 30 when the
			// previous month has 30 days.
			return new DateTime(previousMonth.Year, previousMonth.Month, Math.Min(day, DateTime.DaysInMonth(previousMonth.Year, previousMonth.Month)));
		}

		private DateTime GetStartCurrentQuarterlyPeriod(DateTime startSubscription)
		{
			var today = DateTime.Today;

			// Starts a year ahead and steps back in quarters until the date is not after today.
			// Each step counts from the subscription's own day, and AddMonths clamps it to the
			// month's end: a start on 31 January gives 30 April, then 31 January again.
			var quarters = 4 * (today.Year + 1 - startSubscription.Year);
			var startLastPeriod = startSubscription.AddMonths(3 * quarters);

			while (startLastPeriod > today)
			{
				startLastPeriod = startSubscription.AddMonths(3 * --quarters);
			}

			return startLastPeriod;
		}

		private DateTime GetStartCurrentYearlyPeriod(DateTime startSubscription)
		{
			var today = DateTime.Today;

			// If this year's anniversary has been reached it is the start, otherwise last year's.
			// The dates are compared, since a leap day moves the day of the year.
			if (startSubscription.AddYears(today.Year - startSubscription.Year) <= today)
				return startSubscription.AddYears(today.Year - startSubscription.Year);
			else
				return startSubscription.AddYears(today.Year - 1 - startSubscription.Year);
		}
	}
}
