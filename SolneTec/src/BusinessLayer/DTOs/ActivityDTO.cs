/*
 * Carries one activity row for display, with its case and minutes in Duration, and a
 * FormattedDuration recomputed by GlobalMethods.FormatDuration on each read.
 */
using System;

namespace SolneTec.BusinessLayer.DTOs
{
    public class ActivityDTO : DatedDTO
    {
        public Guid Id { get; set; }
        public string Description { get; set; }
        public Guid CaseId { get; set; }
        public string CaseName { get; set; }
        public string CaseNumber { get; set; }
        public int Duration { get; set; }
        public string FormattedDuration {  get { return GlobalMethods.FormatDuration(Duration); } }
    }
}
