/*
 * Static helpers for calendar arithmetic and for turning dates and periods into text and back,
 * some of them extension methods on DateTime. Relative helpers read DateTime.Today on every call,
 * so "previous month", "this year" and similar results move with the clock. GetWeek and
 * GetFirstDayOfWeek(year, week) number weeks with a fixed Monday-first, four-day rule, while
 * GetFirstDayOfWeek(date) follows the current culture's first weekday. Text output is Dutch by
 * default, with English, German, French and Spanish variants chosen by a Language value, and month
 * names come from the culture LanguageTools supplies. Working-day checks combine a weekend test
 * with Holidays.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Norlania.Library.DataTypes
{
    public static class DateTools
    {
        /// <summary>
        /// Values are explicit, so None is 0 and is therefore the default value of an uninitialised
        /// field of this type.
        /// </summary>
        public enum PeriodEnumeration
        {
            Year = 1,
            Quarter = 2,
            Month = 3,
            Week = 4,
            Day = 5,
            None = 0
        }

        /// <summary>
        /// A DateTime tick is 100 nanoseconds, so one millisecond is 10,000 ticks and one second is
        /// 10,000,000 ticks.
        /// </summary>
        public const Int64 TicksPerMillisecond = 10000;
        public const Int64 TicksPerSecond = TicksPerMillisecond * 1000;

        /// <summary>
        /// Matching is exact after lower-casing with the current culture. Dutch, English and German
        /// words are accepted, surrounding spaces are not trimmed, and null or any unknown word
        /// gives None. The Dutch words that StringFromPeriodEnumeration returns parse back to the
        /// same value.
        /// </summary>
        public static PeriodEnumeration PeriodEnumerationFromString(String str)
        {
            if (str == null) { return PeriodEnumeration.None; }
            str = str.ToLower();
            if ("jaar".Equals(str) || "year".Equals(str) || "jahr".Equals(str))
            {
                return PeriodEnumeration.Year;
            }
            if ("kwartaal".Equals(str) || "quarter".Equals(str) || "quartal".Equals(str) || "vierteljahr".Equals(str))
            {
                return PeriodEnumeration.Quarter;
            }
            if ("maand".Equals(str) || "month".Equals(str) || "monat".Equals(str))
            {
                return PeriodEnumeration.Month;
            }
            if ("week".Equals(str) || "woche".Equals(str))
            {
                return PeriodEnumeration.Week;
            }
            if ("dag".Equals(str) || "day".Equals(str) || "tag".Equals(str))
            {
                return PeriodEnumeration.Day;
            }
            return PeriodEnumeration.None;
        }

        /// <summary>
        /// Gives the Dutch word for each period; None and any undeclared numeric value cast to this
        /// enum both give an empty string.
        /// </summary>
        public static String StringFromPeriodEnumeration(PeriodEnumeration period)
        {
            switch (period)
            {
                case PeriodEnumeration.Year: return "jaar";
                case PeriodEnumeration.Quarter: return "kwartaal";
                case PeriodEnumeration.Month: return "maand";
                case PeriodEnumeration.Week: return "week";
                case PeriodEnumeration.Day: return "dag";
                case PeriodEnumeration.None: return "";
            }
            return "";
        }

        public static Period GetThisYear()
        {
            // Both ends are built at midnight from today's year, so the end date carries no time
            // of day.
            return new Period(new DateTime(ThisYear, 1, 1), new DateTime(ThisYear, 12, 31));
        }

        public static Period GetLastYear()
        {
            return new Period(GetFirstDayOfPreviousYear(), GetLastDayOfPreviousYear());
        }

        public static Week GetThisWeek()
        {
            return GetWeek(DateTime.Today);
        }

        public static Week GetWeek(DateTime date)
        {
            // The rule and first day are fixed here, so week numbers do not follow the culture's
            // own week settings: weeks start on Monday and week 1 is the first week with four or
            // more days in the new year.
            // Monday to Wednesday take the week of the Thursday after them: .NET's rule alone gives
            // week 53 where ISO 8601 has week 1 of the next year (30 December 2024).
            if (date.DayOfWeek >= DayOfWeek.Monday && date.DayOfWeek <= DayOfWeek.Wednesday) { date = date.AddDays(3); }
            // Worked example: if 1 January is a Friday, that week has only three days in January,
            // so GetWeekOfYear gives 52 or 53 for it, and the check below then assigns the week to
            // the previous year.
            Int32 weekOfYear = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
            Int32 year;
            if ((weekOfYear >= 52) && (date.Month == 1)) { year = date.Year - 1; } // The first days of a year may fall in the last week of the previous year.
            else if ((weekOfYear == 1) && (date.Month == 12)) { year = date.Year + 1; } // The last days of a year may fall in the first week of the next year.
            else { year = date.Year; }
            return new Week() { WeekNumber = weekOfYear, Year = year };
        }

        public static Int32 GetQuarterNumber(DateTime date)
        {
            return GetQuarterNumber(date.Month);
        }

        public static Int32 GetQuarterNumber(Int32 month)
        {
            // Worked example: month 5 gives 7 / 3 = 2 by integer division, month 12 gives 14 / 3 =
            // 4; a month outside 1 to 12 gives a value outside 1 to 4, such as 0 for month 0.
            return (month + 2) / 3; // Rounds month to the next multiple of 3, then divides by three. Result is the quarter this month is in.
        }


        public static DateTime GetFirstDayOfWeek(DateTime date)
        {
            // Steps back to the culture's first weekday; AddDays keeps the time of day of the
            // input.
            DayOfWeek firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            DayOfWeek weekday = date.DayOfWeek;
            Int32 subtract = 0;
            // Sunday is 0 in DayOfWeek, so for a Monday-first culture it must go back 6 days
            // rather than -1; otherwise the difference of enum numbers is used, e.g. a Wednesday
            // (3) in a Sunday-first culture goes back 3 days.
            if (firstDayOfWeek == DayOfWeek.Monday) { subtract = weekday == DayOfWeek.Sunday ? 6 : (Int32)weekday - (Int32)firstDayOfWeek; }
            else { subtract = (Int32)weekday - (Int32)firstDayOfWeek; }
            return date.AddDays(-subtract);
        }

        public static DateTime GetFirstDayOfWeek(Int32 year, Int32 weekNumber)
        {
            DateTime firstDay = new DateTime(year, 1, 1);

            // Thursday minus the weekday of 1 January is between -2 and +4, landing on a Thursday
            // close to New Year. Under the four-day rule the week holding the year's first
            // Thursday is week 1, so that Thursday anchors the count.
            Int32 dayOffset = DayOfWeek.Thursday - firstDay.DayOfWeek;
            DateTime startOfFirstThursdayWeek = firstDay.AddDays(dayOffset);
            
            // Worked example: if 1 January is a Monday, the Thursday is 4 January, already week 1,
            // so weekNumber drops by one and week 1 gives 4 January minus 3 days, Monday 1
            // January. If 1 January is a Friday, the Thursday is 31 December (week 52 or 53), no
            // drop, and week 1 gives that Thursday plus 7 minus 3, Monday 4 January.
            if (CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(startOfFirstThursdayWeek,
                CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday) <= 1)
            {
                weekNumber -= 1; // If this week is considered a Jan 1 week, go back to week 0 by subtracting one from the weekNumber, so the the subsequent calculation will be one week later.
            }

            return startOfFirstThursdayWeek.AddDays(weekNumber * 7).AddDays(-3); // The Thursday in a week is always the correct week. From the Thursday we can calculate the week that is asked.
        }

        public static DateTime GetLastDayOfWeek(Int32 year, Int32 weekNumber)
        {
            // The Monday from GetFirstDayOfWeek plus six days gives the Sunday, at midnight like
            // the Monday.
            return GetFirstDayOfWeek(year, weekNumber).AddDays(6);
        }

        /// <summary>
        /// Turns the date into a string formatted according to the Iso8601 spec.
        /// </summary>
        public static String ToIso8601String(this DateTime date)
        {
            // Any non-zero time, even one tick, selects the long form, and fractions of a second
            // are dropped, so 14:05:09.7 prints as ...T14:05:09. The backslashes make '-', 'T' and
            // ':' literal, so the culture's time separator cannot replace ':'.
            if (date.TimeOfDay.Ticks == 0)
            {
                return date.ToString("yyyy\\-MM\\-dd");
            }
            else
            {
                return date.ToString("yyyy\\-MM\\-dd\\THH\\:mm\\:ss");
            }
        }

        public static String ToODataDateTime(this DateTime date)
        {
            // Wraps the ISO text in an OData datetime literal, e.g. datetime'yyyy-MM-dd' for a
            // date at midnight.
            return "datetime'" + ToIso8601String(date) + "'";
        }

        /// <summary>
        /// Throws ArgumentException quoting the input whenever TryParseIso8601String rejects it,
        /// null included.
        /// </summary>
        public static DateTime FromIso8601(this String str)
        {
            DateTime result;
            if (TryParseIso8601String(str, out result))
            {
                return result;
            }
            else
            {
                throw new ArgumentException("DateTools.FromIso8601: Cannot parse input string '" + str + "'.");
            }
        }

        public static Boolean TryParseIso8601String(String str, out DateTime result)
        {
            // Set first so every false return leaves result at zero ticks, which equals
            // DateTime.MinValue.
            result = new DateTime(0);
            if (str == null) { return false; }
            // Expecting either 'yyyy-MM-dd' or 'yyyy-MM-ddTHH:mm:ss' or 'yyyy-MM-ddTHH:mm:ss.f'.
            if ((str.Length == 10) || (str.Length == 19) || (str.Length == 21))
            {
                Int32 year, month, day;
                Int32 hour = 0;
                Int32 minute = 0;
                Int32 second = 0;

                // Parts are read at fixed positions, and the characters between them are skipped.
                // For the 21-character form the tenths digit is not read, so the result holds
                // whole seconds.
                if (!Int32.TryParse(str.Substring(0, 4), out year)) { return false; }
                if (!Int32.TryParse(str.Substring(5, 2), out month)) { return false; }
                if (!Int32.TryParse(str.Substring(8, 2), out day)) { return false; }
                // The date-only form keeps hour, minute and second at 0, giving midnight.
                if ((str.Length == 19) || (str.Length == 21))
                {
                    if (!Int32.TryParse(str.Substring(11, 2), out hour)) { return false; }
                    if (!Int32.TryParse(str.Substring(14, 2), out minute)) { return false; }
                    if (!Int32.TryParse(str.Substring(17, 2), out second)) { return false; }
                }

                // A part out of range, such as month 13 or hour 25, makes the method return false,
                // as do non-numeric parts.
                try
                {
                    // No offset or zone is read, so the resulting DateTime has Unspecified kind.
                    result = new DateTime(year, month, day, hour, minute, second);
                }
                catch (ArgumentOutOfRangeException)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public static DateTime GetFirstDayOfMonth(DateTime date)
        {
            // Drops the time of day as well as the day of the month.
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTime GetLastDayOfMonth(DateTime date)
        {
            // Worked example: a date in February of a leap year goes to 1 February, then 1 March,
            // then back one day to 29 February, at midnight.
            DateTime firstOfNextMonth = GetFirstDayOfMonth(date);
            firstOfNextMonth = firstOfNextMonth.AddMonths(1);
            return firstOfNextMonth.AddDays(-1);
        }

        public static DateTime GetFirstDayOfPreviousMonth()
        {
            // AddMonths clamps the day to the shorter month (31 March becomes the end of
            // February), but the day is reset to 1 anyway; January rolls back into December of the
            // previous year.
            DateTime previousMonthDate = DateTime.Today.AddMonths(-1);
            return new DateTime(previousMonthDate.Year, previousMonthDate.Month, 1);
        }

        public static DateTime GetLastDayOfPreviousMonth()
        {
            return GetLastDayOfPreviousMonth(DateTime.Today);
        }

        public static DateTime GetLastDayOfPreviousMonth(DateTime date)
        {
            // Worked example: any date in March gives 1 March minus one day, the last day of
            // February; the time of day is discarded.
            return new DateTime(date.Year, date.Month, 1).AddDays(-1);
        }

        public static DateTime GetLastDayOfPreviousQuarter()
        {
            DateTime today = DateTime.Today;

            // Despite its name this variable holds the quarter number, 1 to 4, of today.
            Int32 monthNumber = GetQuarterNumber(today);

            Int32 year = monthNumber == 1 ? today.Year - 1 : today.Year;
            Int32 month;
            switch (monthNumber)
            {
                // Quarter 1 means the previous quarter ended in December of last year.
                case 1:
                    month = 12;
                    break;
                case 2:
                case 3:
                case 4:
                    // Worked example: quarter 2 gives month 3, so 1 March, then 1 April, then back
                    // one day to 31 March.
                    month = (monthNumber - 1) * 3;
                    break;
                default:
                    // GetQuarterNumber of a real date is always 1 to 4, so date input does not
                    // reach this branch.
                    throw new ArgumentException("DateTools.GetLastDayOfPreviousQuarter: MonthNumber should be between 1 and 12.");
            }
            DateTime date = new DateTime(year, month, 1);
            date = date.AddMonths(1);
            return date.AddDays(-1);
        }

        public static DateTime GetFirstDayOfPreviousQuarter()
        {
            DateTime lastDayOfPreviousQuarter = GetLastDayOfPreviousQuarter();
            // A quarter never spans two years, so the year of its last day is also the year of its
            // first day; two months before the last month, e.g. June, gives April.
            return new DateTime(lastDayOfPreviousQuarter.Year, lastDayOfPreviousQuarter.AddMonths(-2).Month, 1);
        }

        public static Int32 ThisYear
        {
            // Read on each access, so two calls around midnight on 31 December can see different
            // years.
            get { return DateTime.Today.Year; }
        }

        public static Int32 PreviousYear
        {
            get { return ThisYear - 1; }
        }

        public static DateTime GetFirstDayOfPreviousYear()
        {
            return new DateTime(PreviousYear, 1, 1);
        }

        public static DateTime GetLastDayOfPreviousYear()
        {
            return new DateTime(PreviousYear, 12, 31);
        }

        public static String GetMonthName(DateTime date, Language language)
        {
            // The culture that LanguageTools gives for the language decides the month name's
            // spelling and capitalisation.
            return date.ToString("MMMM", LanguageTools.Instance.GetCulture(language));
        }

        public static String GetMonthName(Int32 month, Language language)
        {
            // The year only serves to build a DateTime; a month outside 1 to 12 makes the DateTime
            // constructor throw ArgumentOutOfRangeException.
            return GetMonthName(new DateTime(2018, month, 1), language);
        }

        public static String GetMonthName(Int32 month)
        {
            return GetMonthName(new DateTime(2018, month, 1), Language.Dutch);
        }

        public static Int32 GetMonthInt(String month)
        {
            // Null, empty or blank input gives -1, as does any text matching no month below.
            if (String.IsNullOrWhiteSpace(month)) { return -1; }
            month = month.ToLower().Trim();

            // Prefix checks accept full names and abbreviations alike, e.g. "january", "jan." and
            // "januari" all give 1; "mrt", "mei" and "may" must match exactly, so "mayo" gives -1.
            if (month.StartsWith("jan")) { return 1; }
            if (month.StartsWith("feb")) { return 2; }
            if (month.StartsWith("mar")) { return 3; }
            if (month.Equals("maart")) { return 3; } // Nederlands
            if (month.Equals("mrt")) { return 3; } // abbrev Nederlands
            if (month.StartsWith("apr")) { return 4; }
            if (month.Equals("mei")) { return 5; } // Nederlands
            if (month.Equals("may")) { return 5; }
            if (month.StartsWith("jun")) { return 6; }
            if (month.StartsWith("jul")) { return 7; }
            if (month.StartsWith("aug")) { return 8; }
            if (month.StartsWith("sep")) { return 9; }
            if (month.StartsWith("okt")) { return 10; } // Nederlands
            if (month.StartsWith("oct")) { return 10; } // English
            if (month.StartsWith("nov")) { return 11; }
            if (month.StartsWith("dec")) { return 12; }
            return -1;
        }

        public static String GetShortDutchMonthName(DateTime date)
        {
            if (date.Month == 3) { return "mrt"; } // Exception due to many days being in the first three letters of the month name.
            // Substring(0, 3) takes the first three letters of the Dutch month name from the
            // culture.
            return GetMonthName(date, Language.Dutch).Substring(0, 3);
        }

        public static String GetShortDutchMonthName(Int32 month)
        {
            return GetShortDutchMonthName(new DateTime(2018, month, 1));
        }

        public static String GetShortDutchDayName(DayOfWeek day)
        {
            // The default case covers integers cast to DayOfWeek outside 0 to 6.
            switch (day)
            {
                case DayOfWeek.Monday:
                    return "ma";
                case DayOfWeek.Tuesday:
                    return "di";
                case DayOfWeek.Wednesday:
                    return "wo";
                case DayOfWeek.Thursday:
                    return "do";
                case DayOfWeek.Friday:
                    return "vr";
                case DayOfWeek.Saturday:
                    return "za";
                case DayOfWeek.Sunday:
                    return "zo";
                default:
                    return String.Empty;
            }
        }

        public static String GetFullDutchDayName(DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Monday:
                    return "maandag";
                case DayOfWeek.Tuesday:
                    return "dinsdag";
                case DayOfWeek.Wednesday:
                    return "woensdag";
                case DayOfWeek.Thursday:
                    return "donderdag";
                case DayOfWeek.Friday:
                    return "vrijdag";
                case DayOfWeek.Saturday:
                    return "zaterdag";
                case DayOfWeek.Sunday:
                    return "zondag";
                default:
                    return String.Empty;
            }
        }

        public static IEnumerable<DayOfWeek> GetAllDaysOfWeek()
        {
            // Yields Monday first, unlike DayOfWeek's numbering, where Sunday is 0.
            yield return DayOfWeek.Monday;
            yield return DayOfWeek.Tuesday;
            yield return DayOfWeek.Wednesday;
            yield return DayOfWeek.Thursday;
            yield return DayOfWeek.Friday;
            yield return DayOfWeek.Saturday;
            yield return DayOfWeek.Sunday;
        }

        public static IEnumerable<DayOfWeek> GetWorkingDaysOfWeek()
        {
            // Only the weekend is left out; holidays are not considered here, unlike IsWorkingDay.
            yield return DayOfWeek.Monday;
            yield return DayOfWeek.Tuesday;
            yield return DayOfWeek.Wednesday;
            yield return DayOfWeek.Thursday;
            yield return DayOfWeek.Friday;
        }

        public static Int32 Years(DateTime first, DateTime later)
        {
            // Counts completed years by comparing month, then day; the time of day is ignored.
            // Worked example: first 15 March and later 14 March ten years on are in the same month
            // with 15 > 14, so the result is 9. A later date before first gives zero or a negative
            // count.
            if (first.Month < later.Month)
            {
                return later.Year - first.Year;
            }
            if (first.Month > later.Month)
            {
                return later.Year - first.Year - 1;
            }
            // Same month
            if (first.Day <= later.Day)
            {
                return later.Year - first.Year;
            }
            return later.Year - first.Year - 1;
        }

        public static String WeeksAndDaysString(TimeSpan timeSpan)
        {
            return WeeksAndDaysString(timeSpan.Days);
        }

        public static String WeeksAndDaysString(Int32 timeSpanDays)
        {
            // Zero is handled first because the branches below would otherwise leave an empty
            // string.
            if (timeSpanDays == 0) { return "0 dagen"; }

            Int32 remainder;
            // Worked example: 10 days gives 1 week remainder 3, so "1 week en 3 dagen"; 14 gives
            // "2 weken". A negative count gives a negative quotient and remainder that match no
            // branch, so the result is empty.
            Int32 weeks = Math.DivRem(timeSpanDays, 7, out remainder);
            String result = String.Empty;
            if (weeks == 1) { result = "1 week"; }
            else if (weeks > 1) { result = weeks + " weken"; }
            if ((weeks > 0) && (remainder > 0)) { result += " en "; }
            if (remainder == 1) { result += "1 dag"; }
            else if (remainder > 1) { result += remainder + " dagen"; }
            return result;
        }

        public static String YearsAndMonthString(Int32 days)
        {
            // Below 30 days the text is given in weeks and days instead of months.
            if (days < 30)
            {
                return WeeksAndDaysString(days);
            }
            Int32 rest;
            // Days are divided by 30.4375 in float arithmetic, rounded half away from zero to
            // whole months, then split into years and months: 400 gives 13.14, so 13, so "1 jaar
            // en 1 maand"; 365 gives 11.99, so 12, so "1 jaar"; 30 gives 0.99, so 1, so "1 maand".
            Int32 years = Math.DivRem((Int32)Math.Round(days / 30.4375f, MidpointRounding.AwayFromZero), 12, out rest);
            String result = String.Empty;
            if (years > 0) { result += String.Format("{0} jaar", years); }
            if ((years > 0) && (rest > 0)) { result += " en "; }
            if (rest == 1) { result += "1 maand"; }
            if (rest > 1) { result += String.Format("{0} maanden", rest); }
            return result;
        }

        public static String CreateMonthlyPeriod(DateTime start, DateTime end)
        {
            return CreateMonthlyPeriod(start, end, Language.Dutch);
        }

        public static String CreateMonthlyPeriod(DateTime start, DateTime end, Language language)
        {
            // A date outside the years ValidDate accepts gives this fixed Dutch text whatever the
            // language.
            if (!ValidDate(start) || !ValidDate(end))
            {
                return "ONGELDIGE PERIODE";
            }

            // Adjacent means the end's month directly follows the start's: November to December
            // reads "en" in Dutch, while November to January reads "tot en met". Languages not
            // listed below keep the Dutch words.
            Boolean adjacent = new DateTime(start.Year, start.Month, 1).AddMonths(1) == new DateTime(end.Year, end.Month, 1);
            String union = adjacent ? " en " : " tot en met ";
            // Exceptions per language:
            String trailing = String.Empty;
            if (language == Language.English || language == Language.EnglishUnitedKingdom)
            {
                union = adjacent ? " and " : " up to and including ";
            }
            else if (language == Language.EnglishUnitedStates)
            {
                union = adjacent ? " and " : " through ";
            }
            else if (language == Language.French)
            {
                if (adjacent)
                {
                    union = " et ";
                }
                else
                {
                    union = " jusqu'au ";
                    trailing = " inclus";
                }
            }
            else if (language == Language.German)
            {
                union = adjacent ? " und " : " bis einschließlich ";
            }
            else if (language == Language.Spanish)
            {
                union = adjacent ? " y " : " a ";
            }

            // Same month gives month and year only, same year puts the year once at the end, and
            // otherwise each month gets its own year; trailing is non-empty only for French ranges
            // that are not adjacent.
            if (start.Year == end.Year && start.Month == end.Month)
            {
                return GetMonthName(start, language) + " " + start.Year.ToString();
            }
            else if (start.Year == end.Year)
            {
                return GetMonthName(start, language) + union + GetMonthName(end, language) + " " + start.Year.ToString() + trailing;
            }
            return GetMonthName(start, language) + " " + start.Year.ToString() + union + GetMonthName(end, language) + " " + end.Year.ToString() + trailing;
        }

        public static String CreateDailyPeriod(DateTime start, DateTime end)
        {
            return CreateDailyPeriod(start, end, Language.Dutch);
        }

        public static String CreateDailyPeriod(DateTime start, DateTime end, Language language)
        {
            // The same ValidDate check and Dutch error text as CreateMonthlyPeriod; languages
            // missing from the switch keep the Dutch words.
            if (!ValidDate(start) || !ValidDate(end))
            {
                return "ONGELDIGE PERIODE";
            }
            String on = "op ";
            String from = "van ";
            String until = " tot en met ";
            switch (language)
            {
                case Language.English:
                case Language.EnglishUnitedStates:
                case Language.EnglishUnitedKingdom:
                    on = "on ";
                    from = "from ";
                    until = " till ";
                    break;
                case Language.German:
                    on = "am ";
                    from = "von ";
                    until = " bis einschließlich ";
                    break;
                case Language.French:
                    on = "le ";
                    from = "du ";
                    until = " au ";
                    break;
                case Language.Spanish:
                    on = "el ";
                    from = "del ";
                    until = " al ";
                    break;
            }

            // Equality compares the full value including time, so two different times on one day
            // give the from-until form.
            if (start == end)
            {
                return on + ToLongDate(start, language);
            }
            // else
            return from + ToLongDate(start, language) + until + ToLongDate(end, language);
        }

        public static DateTime Max(DateTime d1, DateTime d2)
        {
            // Only ticks are compared, so Kind is ignored; on equal ticks d2 is returned.
            if (d1.Ticks > d2.Ticks) { return d1; }
            return d2;
        }

        public static DateTime Min(DateTime d1, DateTime d2)
        {
            // A d1 of zero ticks (DateTime.MinValue) is never returned: d2 comes back even when it
            // is later. Ties also return d2.
            if (d1.Ticks > 0 && d1.Ticks < d2.Ticks) { return d1; }
            return d2;
        }

        public static String ToShortDate(this DateTime date, Language language)
        {
            if (Language.Dutch.Equals(language))
            {
                // Dutch uses a fixed dd-MM-yyyy pattern; other languages use the culture's short
                // date pattern "d".
                return date.ToString("dd-MM-yyyy");
            }
            return date.ToString("d", LanguageTools.Instance.GetCulture(language));
        }

        /// <returns>'dd-MM-yyyy'</returns>
        public static String ToShortDutchDate(this DateTime date)
        {
            return ToShortDate(date, Language.Dutch);
        }

        /// <returns>'d&lt;nbsp&gt;MMMM&lt;nbsp&gt;yyyy'</returns>
        public static String ToLongDutchDate(this DateTime date, bool withNoBreakSpace = false)
        {
            return ToLongDate(date, Language.Dutch, withNoBreakSpace);
        }


        /// <returns>'HH:mm'</returns>
        public static String ToTime(this DateTime date)
        {
            // Only hour and minute are checked, so midnight, and also 00:00:30, give an empty
            // string.
            if (date.Hour > 0 || date.Minute > 0)
            {
                return date.ToString("HH:mm");
            }
            return String.Empty;
        }

        public static String ToLongDate(this DateTime date, Language language, bool withNoBreakSpace = false)
        {
            if (date.Ticks == 0) { return String.Empty; } // Prevent Year 1 (Zero Ticks)
            // A non-breaking space keeps the date on one line; the Spanish form always uses
            // ordinary spaces and pads the day, e.g. "05 de ".
            String separator = withNoBreakSpace ? "\u00A0" : " ";
            String month = GetMonthName(date, language);
            if (language == Language.German)
            {
                // German puts a dot after the day; the United States form puts the month first and
                // a comma after the day.
                return date.Day + "." + separator + month + separator + date.Year;
            }
            if (language == Language.EnglishUnitedStates)
            {
                return month + separator + date.Day + "," + separator + date.Year;
            }
            if (language == Language.Spanish)
            {
                return date.Day.ToString("00") + " de " + month + " de " + date.Year;
            }
            // English, French, Dutch
            return date.Day.ToString() + separator + month + separator + date.Year.ToString();
        }


        public static Boolean ValidDate(this DateTime date)
        {
            // Both bounds are exclusive: years 1901 to 2299 pass, while DateTime.MinValue (year 1)
            // fails.
            return date.Year > 1900 && date.Year < 2300;
        }

        public static Boolean ValidPeriod(Period period)
        {
            return ValidPeriod(period.StartDate, period.EndDate);
        }

        public static Boolean ValidPeriod(DateTime periodStart, DateTime periodEnd)
        {
            // A start equal to the end is valid, a one-day period.
            return ValidDate(periodStart) && ValidDate(periodEnd) && periodStart <= periodEnd;
        }

        public static Int32 TotalMonths(this DateTime start, DateTime end)
        {
            // Worked example: 15 January to 15 March gives 2, plus 1 because 15 >= 15, so 3; 31
            // January to 28 February gives 1, with no extra month because 28 < 31. Start after end
            // gives 0.
            if (start > end) { return 0; }
            var months = (end.Year * 12 + end.Month) -
                         (start.Year * 12 + start.Month);

            if (end.Day >= start.Day)
            {
                months++;
            }

            return months;
        }

        public static Boolean InPeriod(this DateTime input, Period period)
        {
            return InPeriod(input, period.StartDate, period.EndDate);
        }

        public static Boolean InPeriod(this DateTime input, DateTime minDate, DateTime maxDate)
        {
            // Both bounds are inclusive and include the time, so a maxDate at midnight leaves out
            // later times on that day.
            return input >= minDate && input <= maxDate;
        }

        public static Boolean IsWeekend(this DayOfWeek dayOfWeek)
        {
            return dayOfWeek == DayOfWeek.Saturday || dayOfWeek == DayOfWeek.Sunday;
        }

        public static Boolean IsWorkingDay(this DateTime input)
        {
            // The weekend test runs first, so the holiday lookup is only made for weekdays; a new
            // Holidays instance is created on each call.
            if (IsWeekend(input.DayOfWeek))
            {
                return false;
            }
            if (new Holidays().IsHoliday(input))
            {
                return false;
            }
            return true;
        }

        public static Int32 NumberOfWorkingDaysInYear(Int32 year)
        {
            return NumberOfWorkingDaysInPeriod(new DateTime(year, 1, 1), new DateTime(year, 12, 31));
        }

        public static Int32 NumberOfWorkingDaysInPeriod(Period period)
        {
            return NumberOfWorkingDaysInPeriod(period.StartDate, period.EndDate);
        }

        public static Int32 NumberOfWorkingDaysInPeriod(DateTime from, DateTime to)
        {
            // Equal dates are allowed and count that one day.
            if (to < from) { throw new ArgumentException("DateTools.NumberOfWorkingDaysInPeriod: From date must come before To date."); }
            Int32 result = 0;
            // Both ends are inclusive, with one IsWorkingDay call per day, stepping from 'from'
            // with its own time of day; if 'from' has a later time of day than 'to', the final day
            // is not reached.
            for (DateTime date = from; date <= to; date = date.AddDays(1))
            {
                if (IsWorkingDay(date)) { result++; }
            }
            return result;
        }

        /// <summary>
        /// Creates and Returns a DateTime representation of January 1st in the year 2000.
        /// </summary>
        public static DateTime GetFirstDayOfCentury()
        {
            return new DateTime(2000, 1, 1);
        }

        /// <summary>
        /// Gets the DateTime representing yesterday.
        /// </summary>
        public static DateTime Yesterday
        {
            get { return DateTime.Today.AddDays(-1); }
        }

        /// <summary>
        /// Determines if the given date is a date from which we can make a "date as an OLE Automation date double" conversion
        /// </summary>
        /// <remarks>
        /// see https://learn.microsoft.com/en-us/dotnet/api/system.datetime.tooadate
        /// </remarks>
        public static bool IsValidOADate(this DateTime date)
        {
            // Years 100 to 9999 inclusive pass.
            return date.Year >= 100 && date.Year <= 9999;
        }

        /// <summary>
        /// Determines the first of multiple dates.
        /// </summary>
        public static DateTime FirstOf(params DateTime[] dates)
        {
            // Calling with no arguments passes an empty array, which hits the ArgumentException
            // branch rather than this one.
            if (dates == null)
            {
                throw new ArgumentNullException(nameof(dates));
            }
            else if (!dates.Any())
            {
                throw new ArgumentException("Argument should contain at least one date.", nameof(dates));
            }
            else
            {
                // Min compares ticks, so the earliest date is returned.
                return dates.Min();
            }
        }
    }
}
