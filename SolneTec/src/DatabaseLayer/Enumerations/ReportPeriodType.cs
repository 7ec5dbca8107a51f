/*
 * Length of a report period as week, month or year; zero means unset.
 */
namespace SolneTec.DatabaseLayer.Enumerations
{
    public enum ReportPeriodType
    {
        Undefined = 0,

        Week = 1,

        Month = 2,

        Year = 3
    }
}
