/*
 * Client entry on a case: a named client plus its role there.
 */
using SolneTec.BusinessLayer.DTOs.Client;

namespace SolneTec.BusinessLayer.DTOs.Case
{
    public class CaseClientDTO : NamedDTO
    {
        public string Role { get; set; }
    }
}
