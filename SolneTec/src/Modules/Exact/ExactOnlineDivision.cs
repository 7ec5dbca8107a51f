/*
 * Holds a division's code and description and renders them as one space-separated display string.
 */
namespace SolneTec.Modules.Exact
{
    public class ExactOnlineDivision
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public override string ToString()
        {
            return Code + " " + Description;
        }
    }
}
