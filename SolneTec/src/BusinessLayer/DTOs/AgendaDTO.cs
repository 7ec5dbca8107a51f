/*
 * Carries one agenda item for display, adding to DatedDTO's day grouping some computed text
 * properties that format the case, the type and the start time through library helpers on each
 * read.
 */
using System;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.DTOs
{
    public class AgendaDTO : DatedDTO
    {
        public Guid Id { get; set; }
        public string Description { get; set; }
        public AgendaType Type { get; set; }
        public Guid CaseId { get; set; }
        public string CaseName { get; set; }
        public string CaseNumber { get; set; }
        public string EmployeeName { get; set; }
        public DateTime StartTime { get; set; }
        public bool IsFinished { get; set; }

        public string CaseNumberAndName
        {
            get { return StringTools.JoinSkipEmpty(" ", CaseNumber, CaseName); }
        }

        public string TypeToString
        {
            // The AgendaType goes through DeadlineEnums.DeadlineTypeToString, the same converter
            // used for deadline types.
            get { return DeadlineEnums.DeadlineTypeToString(Type); }
        }

        public string StartTimeToString
        {
            get { return DateTools.ToTime(StartTime); }
        }
    }
}
