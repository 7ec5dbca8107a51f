/*
 * Contact list entry: the name of a client or contact person plus one role name.
 */
namespace SolneTec.BusinessLayer.DTOs.Client
{
    public class ContactDTO : NamedDTO
    {
        public string Role { get; set; }
    }
}
