using System;

namespace Norlania.Library.DataTypes
{
    /// <summary>
    /// A period from StartDate up to and including EndDate.
    /// </summary>
    public class Period
    {
        public Period(DateTime startDate, DateTime endDate)
        {
            StartDate = startDate;
            EndDate = endDate;
        }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        public override bool Equals(object obj)
        {
            return obj is Period other && StartDate == other.StartDate && EndDate == other.EndDate;
        }

        public override int GetHashCode()
        {
            return StartDate.GetHashCode() ^ EndDate.GetHashCode();
        }
    }

    /// <summary>
    /// A week number with the year the week belongs to.
    /// </summary>
    public class Week
    {
        public int WeekNumber { get; set; }
        public int Year { get; set; }
    }
}
