/*
 * Holds an employee's short and full name as plain settable strings for grid rows.
 */
namespace SolneTec.DatabaseLayer.DataGridReaders.Dto
{
    public class EmployeeDto
    {
        public string ShortName { get; set; }
        public string FullName { get; set; }
    }
}
