/*
 * Base for DTOs grouped by day, turning Date into a heading label.
 */
using System;
using Norlania.Library.DataTypes;
using Internationalization;

namespace SolneTec.BusinessLayer.DTOs
{
    public class DatedDTO
    {
        public DateTime Date { get; set; }

        public string DateGrouping
        {
            // Date is compared with DateTime.Today by exact equality, so only a midnight value for
            // today, tomorrow or yesterday gets the prefixed label; any other value shows just the
            // long Dutch date.
            get { return Date == DateTime.Today 
                       ? I.T("Vandaag, {0}", DateTools.ToLongDutchDate(Date)) 
                       : Date == DateTime.Today.AddDays(1)
                       ? I.T("Morgen, {0}", DateTools.ToLongDutchDate(Date)) 
                       : Date == DateTime.Today.AddDays(-1)
                       ? I.T("Gisteren, {0}", DateTools.ToLongDutchDate(Date)) 
                       : DateTools.ToLongDutchDate(Date); }
        }
    }
}
