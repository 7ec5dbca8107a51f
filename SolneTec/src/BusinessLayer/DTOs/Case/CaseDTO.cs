/*
 * Case DTO whose FullName adds " (Number)" only when Number is non-empty, e.g. "Lease (17)".
 */
using SolneTec.BusinessLayer.DTOs.Client;

namespace SolneTec.BusinessLayer.DTOs.Case
{
    public class CaseDTO : NamedDTO
    {
        public string Number { get; set; }
        public string FullName => $"{Name}{(string.IsNullOrEmpty(Number) ? "" : $" ({Number})")}";
    }
}
