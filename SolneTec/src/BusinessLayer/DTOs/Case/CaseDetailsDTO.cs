/*
 * Extends the case DTO with prosecution, procedure and archive numbers, a memo, and the case's
 * clients with their roles.
 */
using System.Collections.Generic;

namespace SolneTec.BusinessLayer.DTOs.Case
{
    public class CaseDetailsDTO : CaseDTO
    {
        public string ProsecutionNumber{ get; set; }
        public string ProcedureNumber { get; set; }
        public string ArchiveNumber { get; set; }
        public string Memo { get; set; }
        public List<CaseClientDTO> Clients { get; set; }
    }
}
