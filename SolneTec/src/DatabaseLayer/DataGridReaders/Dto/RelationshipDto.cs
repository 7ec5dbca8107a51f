/*
 * Pairs a client with a contact person, together with the reference text and role number, for grid
 * rows.
 */
namespace SolneTec.DatabaseLayer.DataGridReaders.Dto
{
    public class RelationshipDto
    {
        public ClientDto Client { get; set; }
        public ContactPersonDto ContactPerson { get; set; }
        public string YourReference { get; set; }
        public int RoleNumber { get; set; }
    }
}
