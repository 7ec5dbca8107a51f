/*
 * Pairs a contact information type with its data string, both plain settable properties.
 */
using Norlania.Library.DataTypes;

namespace SolneTec.DatabaseLayer.DataGridReaders.Dto
{
    public class ContactInformationDto 
    {
        public ContactInformationTypeEnumeration ContactInformationType { get; set; }
        public string Data { get; set; }
    }
}
