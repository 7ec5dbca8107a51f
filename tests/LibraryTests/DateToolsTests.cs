/*
 * Tests DateTools on Dutch working days, which leave out weekends and public holidays, on ISO week
 * numbers around New Year, and on the Dutch text for a period of whole months.
 */
using System;
using Norlania.Library.DataTypes;
using Xunit;

namespace LibraryTests
{
    public class DateToolsTests
    {
        /// <summary>
        /// Both ends of a period count: 23, 24, 27, 30 and 31 December make the 5.
        /// </summary>
        [Fact]
        public void WorkingDaysLeaveOutWeekendsAndDutchHolidays()
        {
            // 23-31 December 2024: Christmas on Wednesday and Thursday, and a weekend.
            Assert.Equal(5, DateTools.NumberOfWorkingDaysInPeriod(new DateTime(2024, 12, 23), new DateTime(2024, 12, 31)));
            // Easter Monday 1 April 2024.
            Assert.False(new DateTime(2024, 4, 1).IsWorkingDay());
            // King's Day 2014 fell on a Sunday (27 April) and moved to Saturday; 2025 likewise.
            Assert.Equal(4, DateTools.NumberOfWorkingDaysInPeriod(new Period(new DateTime(2024, 4, 1), new DateTime(2024, 4, 5))));
            // 24 to 28 April 2023 runs Monday to Friday with King's Day on Thursday the 27th,
            // leaving 4.
            Assert.Equal(4, DateTools.NumberOfWorkingDaysInPeriod(new DateTime(2023, 4, 24), new DateTime(2023, 4, 28)));
        }

        [Fact]
        public void IsoWeekAroundNewYear()
        {
            // Tuesday 31 December 2024 is in the ISO week that holds Thursday 2 January, so it is
            // week 1 of 2025.
            Week week = DateTools.GetWeek(new DateTime(2024, 12, 31));
            Assert.Equal(1, week.WeekNumber);
            Assert.Equal(2025, week.Year);
            // Friday 1 January 2021 falls in the last ISO week of 2020, which had 53.
            week = DateTools.GetWeek(new DateTime(2021, 1, 1));
            Assert.Equal(53, week.WeekNumber);
            Assert.Equal(2020, week.Year);
            Assert.Equal("januari tot en met maart 2024", DateTools.CreateMonthlyPeriod(new DateTime(2024, 1, 1), new DateTime(2024, 3, 31)));
        }
    }
}
