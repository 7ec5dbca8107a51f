/*
 * Looks up VAT rates, as fractions such as 0.21, for one invoice VAT type read once from
 * configuration. Each rate lookup checks that type's start dates from newest to oldest and returns
 * the first rate whose start date is not after the given date. The Is... checks compare a caller's
 * rate, within one shared tolerance, against those lookups or against fixed values.
 * GetDatesChangeRate returns a separate newest-first list of dates for the same type. All members
 * share the static _vatType, and nothing in this class assigns it after the type initializer runs.
 */
using System;
using System.Collections.Generic;

namespace SolneTec.BusinessLayer
{
    public static class Vat
    {
        /// <summary>
        /// Read once, when the type is first used, from the integer setting "InvoiceVatType" with 0
        /// as the fallback, then cast to the enum. A later change to that setting is not seen by
        /// this class. An integer that matches none of the branches below makes every lookup return
        /// 0.
        /// </summary>
        private static Configuration.InvoiceVatType _vatType = (Configuration.InvoiceVatType)Configuration.Instance.GetSettingAsInteger("InvoiceVatType", 0);
        /// <summary>
        /// Rates are fractions, so 0.002 is 0.2 percentage points. The checks use a strict "&lt;":
        /// 0.2099 matches 0.21 (difference 0.0001), but 0.212 does not (difference exactly 0.002).
        /// </summary>
        private static readonly decimal TOLERANCE = 0.002m;

        /// <summary>
        /// Returns the standard rate as a fraction for the configured type on the given date, or 0
        /// when the type has no table or the date is earlier than every threshold in it.
        /// </summary>
        public static decimal GetDefaultRate(DateTime date)
        {
            // Thresholds must stay in newest-first order, because the first "date >= threshold"
            // that passes returns. If an older line came first, it would also match recent dates
            // and return the wrong rate.
            if (_vatType == Configuration.InvoiceVatType.VatNetherlands)
            {
                // Each threshold is at midnight, so any time of day on that date already gets the
                // new rate. Dividing by 100 turns the percentage into a fraction, so 21.0m / 100
                // gives 0.21.
                if (date >= new DateTime(2012, 10, 1)) return 21.0m / 100;
                if (date >= new DateTime(2001, 1, 1)) return 19.0m / 100;
                if (date >= new DateTime(1992, 10, 1)) return 17.5m / 100;
                if (date >= new DateTime(1989, 1, 1)) return 18.5m / 100;
                if (date >= new DateTime(1986, 10, 1)) return 20.0m / 100;
                if (date >= new DateTime(1984, 1, 1)) return 19.0m / 100;
                if (date >= new DateTime(1976, 1, 1)) return 18.0m / 100;
                if (date >= new DateTime(1973, 1, 1)) return 16.0m / 100;
                if (date >= new DateTime(1971, 1, 1)) return 14.0m / 100;
                if (date >= new DateTime(1969, 1, 1)) return 12.0m / 100;
                 
                return 0m;
            }

            if (_vatType == Configuration.InvoiceVatType.VatLuxembourg)
            {
                if (date >= new DateTime(1992, 1, 1)) return 15.0m / 100;
                if (date >= new DateTime(1983, 7, 1)) return 12.0m / 100;
                if (date >= new DateTime(1971, 1, 1)) return 10.0m / 100;
                if (date >= new DateTime(1970, 1, 1)) return 8.0m / 100;

                return 0m;
            }

            if (_vatType == Configuration.InvoiceVatType.Curacao)
            {
                if (date >= new DateTime(2013, 5, 1)) return 6.0m / 100;
                if (date >= new DateTime(1999, 3, 1)) return 5.0m / 100;

                return 0m;
            }

            if (_vatType == Configuration.InvoiceVatType.VatSpain)
            {
                if (date >= new DateTime(2012, 9, 1)) return 21.0m / 100;
                if (date >= new DateTime(2010, 7, 1)) return 18.0m / 100;
                if (date >= new DateTime(1995, 1, 1)) return 16.0m / 100;
                if (date >= new DateTime(1992, 8, 1)) return 15.0m / 100;
                if (date >= new DateTime(1992, 1, 1)) return 13.0m / 100;
                if (date >= new DateTime(1986, 1, 1)) return 12.0m / 100;

                return 0m;
            }

            if (_vatType == Configuration.InvoiceVatType.VatGermany)
            {
                if (date >= new DateTime(2007, 1, 1)) return 19.0m / 100;
                if (date >= new DateTime(1998, 4, 1)) return 16.0m / 100;
                if (date >= new DateTime(1993, 1, 1)) return 15.0m / 100;
                if (date >= new DateTime(1983, 7, 1)) return 14.0m / 100;
                if (date >= new DateTime(1979, 7, 1)) return 13.0m / 100;
                if (date >= new DateTime(1978, 1, 1)) return 12.0m / 100;
                if (date >= new DateTime(1968, 7, 1)) return 11.0m / 100;
                if (date >= new DateTime(1968, 1, 1)) return 10.0m / 100;
                
                return 0m;
            }

            // Reached for an unrecognised VAT type, so callers get a rate of 0 rather than an
            // exception.
            return 0m;
        }


        /// <summary>
        /// Builds a new list on every call, so callers may change it freely. The dates are added
        /// newest first, and the list is empty when the configured type matches no branch.
        /// </summary>
        public static List<DateTime> GetDatesChangeRate()
        {
            var lstDates = new List<DateTime>();

            if (_vatType == Configuration.InvoiceVatType.VatNetherlands)
            {
                lstDates.Add(new DateTime(2019, 1, 1));
                lstDates.Add(new DateTime(2012, 10, 1));
                lstDates.Add(new DateTime(2001, 1, 1));
                lstDates.Add(new DateTime(1992, 10, 1));
                lstDates.Add(new DateTime(1989, 1, 1));
                lstDates.Add(new DateTime(1986, 10, 1));
                lstDates.Add(new DateTime(1984, 1, 1));
                lstDates.Add(new DateTime(1976, 1, 1));
                lstDates.Add(new DateTime(1973, 1, 1));
                lstDates.Add(new DateTime(1971, 1, 1));
                lstDates.Add(new DateTime(1969, 1, 1));
            }
            else if (_vatType == Configuration.InvoiceVatType.VatLuxembourg)
            {
                lstDates.Add(new DateTime(1992, 1, 1));
                lstDates.Add(new DateTime(1983, 7, 1));
                lstDates.Add(new DateTime(1971, 1, 1));
                lstDates.Add(new DateTime(1970, 1, 1));
            } else if (_vatType == Configuration.InvoiceVatType.Curacao)
            {
                lstDates.Add(new DateTime(2013, 5, 1));
                lstDates.Add(new DateTime(1999, 3, 1));
            } else if (_vatType == Configuration.InvoiceVatType.VatSpain)
            {
                lstDates.Add(new DateTime(2012, 9, 1));
                lstDates.Add(new DateTime(2010, 7, 1));
                lstDates.Add(new DateTime(1995, 1, 1));
                lstDates.Add(new DateTime(1993, 1, 1));
                lstDates.Add(new DateTime(1992, 8, 1));
                lstDates.Add(new DateTime(1992, 1, 1));
                lstDates.Add(new DateTime(1986, 1, 1));
            } else if (_vatType == Configuration.InvoiceVatType.VatGermany)
            {
                lstDates.Add(new DateTime(2007, 1, 1));
                lstDates.Add(new DateTime(1998, 4, 1));
                lstDates.Add(new DateTime(1993, 1, 1));
                lstDates.Add(new DateTime(1983, 7, 1));
                lstDates.Add(new DateTime(1979, 7, 1));
                lstDates.Add(new DateTime(1978, 1, 1));
                lstDates.Add(new DateTime(1968, 7, 1));
                lstDates.Add(new DateTime(1968, 1, 1));
            } 
            
            return lstDates;
        }

        /// <summary>
        /// Works like GetDefaultRate, but for the reduced rate. It gives 0 for an unknown type or
        /// for a date earlier than that type's first threshold.
        /// </summary>
        public static decimal GetReducedRate(DateTime date)
        {
            if (_vatType == Configuration.InvoiceVatType.VatNetherlands)
            {
                if (date >= new DateTime(2019, 1, 1)) return 9.0m / 100;
                if (date >= new DateTime(1986, 10, 1)) return 6.0m / 100;
                if (date >= new DateTime(1984, 1, 1)) return 5.0m / 100;
                if (date >= new DateTime(1969, 1, 1)) return 4.0m / 100;

                return 0m;
            }

            if (_vatType == Configuration.InvoiceVatType.VatLuxembourg)
            {
                if (date >= new DateTime(1983, 7, 1)) return 6.0m / 100;
                if (date >= new DateTime(1971, 1, 1)) return 5.0m / 100;
                if (date >= new DateTime(1970, 1, 1)) return 4.0m / 100;

                return 0m;
            }

            if (_vatType == Configuration.InvoiceVatType.Curacao)
            {
                // For this type the reduced thresholds and rates are the same as the standard
                // ones, so both lookups give the same value on any date.
                if (date >= new DateTime(2013, 5, 1)) return 6.0m / 100;
                if (date >= new DateTime(1999, 3, 1)) return 5.0m / 100;

                return 0m;
            }

            if (_vatType == Configuration.InvoiceVatType.VatSpain)
            {
                if (date >= new DateTime(2012, 9, 1)) return 10.0m / 100;
                if (date >= new DateTime(2010, 7, 1)) return 8.0m / 100;
                if (date >= new DateTime(1995, 1, 1)) return 7.0m / 100;
                if (date >= new DateTime(1986, 1, 1)) return 6.0m / 100;

                return 0m;
            }

            if (_vatType == Configuration.InvoiceVatType.VatGermany)
            {
                if (date >= new DateTime(1983, 7, 1)) return 7.0m / 100;
                if (date >= new DateTime(1979, 7, 1)) return 6.5m / 100;
                if (date >= new DateTime(1978, 1, 1)) return 6.0m / 100;
                if (date >= new DateTime(1968, 7, 1)) return 5.5m / 100;
                if (date >= new DateTime(1968, 1, 1)) return 5.0m / 100;

                return 0m;
            }


            return 0m;
        }

        /// <summary>
        /// Compares against the configured type's standard rate on that date. A rate of 0 also
        /// matches when the lookup itself falls back to 0, for example for a date earlier than
        /// every threshold.
        /// </summary>
        public static bool IsDefaultRate(DateTime date, decimal rate)
        {
            return Math.Abs(GetDefaultRate(date) - rate) < TOLERANCE;
        }

        /// <summary>
        /// Same as IsDefaultRate, but compared against GetReducedRate for that date.
        /// </summary>
        public static bool IsReducedRate(DateTime date, decimal rate)
        {
            return Math.Abs(GetReducedRate(date) - rate) < TOLERANCE;
        }


        /// <summary>
        /// Ignores both the date and the configured type. It accepts a rate only if it lies within
        /// the tolerance of 0.06 or 0.09, so 0.0601 returns true and 0.07 returns false.
        /// </summary>
        public static bool IsReducedRate(decimal rate)
        {
            if (Math.Abs(0.06m - rate) < TOLERANCE) return true;
            if (Math.Abs(0.09m - rate) < TOLERANCE) return true;
            return false;
        }

        /// <summary>
        /// Checks only against the fixed value 0.21, whatever type is configured or whatever date
        /// applies.
        /// </summary>
        public static bool IsCurrentDefaultRate(decimal rate)
        {
            if (Math.Abs(0.21m - rate) < TOLERANCE) return true;
            return false;
        }

        

        /// <summary>
        /// Checks only against the fixed value 0.19, with the same tolerance and again without
        /// regard to the configured type.
        /// </summary>
        public static bool IsOldDefaultRate(decimal rate)
        {
            if (Math.Abs(0.19m - rate) < TOLERANCE) return true;
            return false;
        }

        /// <summary>
        /// Lets callers branch on the configured type without having to read the private field.
        /// </summary>
        public static bool VatNetherlands
        {
            get { return (_vatType == Configuration.InvoiceVatType.VatNetherlands); }
        }
    }
}
