/*
 * Holds a case's number and name as two plain settable strings.
 */
namespace SolneTec.DatabaseLayer.DataGridReaders.Dto
{
    public class CaseDto 
    {
        public string Number { get; set; }
        public string Name { get; set; }
    }
}
