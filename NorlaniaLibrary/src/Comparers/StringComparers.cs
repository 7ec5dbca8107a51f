using System;
using System.Collections;
using System.Globalization;

namespace Norlania.Library.Comparers
{
    /// <summary>
    /// Sorts texts that hold numbers in Dutch notation ("1.234,50") by their value. Texts that are
    /// no number come first, in text order.
    /// </summary>
    public class NumericStringComparer : IComparer
    {
        public static readonly NumericStringComparer Instance = new NumericStringComparer();
        private static readonly CultureInfo _dutch = CultureInfo.GetCultureInfo("nl-NL");

        private NumericStringComparer()
        {
        }

        public int Compare(object x, object y)
        {
            bool xIsNumber = TryParse(x, out decimal xValue);
            bool yIsNumber = TryParse(y, out decimal yValue);
            if (xIsNumber && yIsNumber) { return xValue.CompareTo(yValue); }
            if (xIsNumber != yIsNumber) { return xIsNumber ? 1 : -1; }
            return string.Compare(x?.ToString(), y?.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }

        private static bool TryParse(object value, out decimal result)
        {
            string text = value?.ToString().Replace(" ", string.Empty).Replace("\u00A0", string.Empty);
            return decimal.TryParse(text, NumberStyles.Number, _dutch, out result);
        }
    }

    /// <summary>
    /// Sorts texts that hold dates as dd-MM-yyyy (or dd-MM-yy) by date. Texts that are no date
    /// come first, in text order.
    /// </summary>
    public class DateStringComparer : IComparer
    {
        public static readonly DateStringComparer Instance = new DateStringComparer();
        private static readonly string[] _formats = { "dd-MM-yyyy", "dd-MM-yy", "d-M-yyyy" };

        private DateStringComparer()
        {
        }

        public int Compare(object x, object y)
        {
            bool xIsDate = TryParse(x, out DateTime xDate);
            bool yIsDate = TryParse(y, out DateTime yDate);
            if (xIsDate && yIsDate) { return xDate.CompareTo(yDate); }
            if (xIsDate != yIsDate) { return xIsDate ? 1 : -1; }
            return string.Compare(x?.ToString(), y?.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }

        private static bool TryParse(object value, out DateTime result)
        {
            return DateTime.TryParseExact(value?.ToString(), _formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
        }
    }
}
