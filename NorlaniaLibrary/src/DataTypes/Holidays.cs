using System;
using System.Collections.Generic;

namespace Norlania.Library.DataTypes
{
    /// <summary>
    /// Dutch public holidays as the Algemene termijnenwet lists them: New Year's Day, Easter
    /// Monday, King's Day (Queen's Day before 2014), 5 May, Ascension Day, Whit Monday and both
    /// Christmas days. Easter Sunday and Whit Sunday fall on a Sunday anyway.
    /// </summary>
    public class Holidays
    {
        public bool IsHoliday(DateTime date)
        {
            return GetHolidays(date.Year).Contains(date.Date);
        }

        public IList<DateTime> GetHolidays(int year)
        {
            DateTime easter = GetEasterSunday(year);
            return new List<DateTime>
            {
                new DateTime(year, 1, 1),
                easter.AddDays(1),
                GetKingsDay(year),
                new DateTime(year, 5, 5),
                easter.AddDays(39),
                easter.AddDays(50),
                new DateTime(year, 12, 25),
                new DateTime(year, 12, 26)
            };
        }

        /// <summary>
        /// 27 April from 2014, 30 April before; a Sunday moves it to the Saturday before.
        /// </summary>
        private static DateTime GetKingsDay(int year)
        {
            DateTime day = new DateTime(year, 4, year >= 2014 ? 27 : 30);
            return day.DayOfWeek == DayOfWeek.Sunday ? day.AddDays(-1) : day;
        }

        /// <summary>
        /// Easter Sunday in the Gregorian calendar (the anonymous Gregorian algorithm).
        /// </summary>
        private static DateTime GetEasterSunday(int year)
        {
            int a = year % 19;
            int b = year / 100;
            int c = year % 100;
            int d = b / 4;
            int e = b % 4;
            int f = (b + 8) / 25;
            int g = (b - f + 1) / 3;
            int h = (19 * a + b - d - g + 15) % 30;
            int i = c / 4;
            int k = c % 4;
            int l = (32 + 2 * e + 2 * i - h - k) % 7;
            int m = (a + 11 * h + 22 * l) / 451;
            int month = (h + l - 7 * m + 114) / 31;
            int day = ((h + l - 7 * m + 114) % 31) + 1;
            return new DateTime(year, month, day);
        }
    }
}
