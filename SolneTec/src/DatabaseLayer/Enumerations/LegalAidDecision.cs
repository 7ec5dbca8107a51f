/*
 * Defines the fixed set of legal aid decision values, each pairing an int database value from -1
 * to 3 with a Dutch display name, and maps a stored number back to its instance.
 */
using Norlania.Library.DataTypes;

namespace SolneTec.DatabaseLayer.Enumerations
{
    public class LegalAidDecision : DataValue<int>
    {
        public string Name { get; private set; }

        public static LegalAidDecision
            Undefined = new LegalAidDecision { _dbValue = -1, Name = "(onbepaald)" },
            NoDecision = new LegalAidDecision { _dbValue = 0, Name = "nog geen besluit" },
            Given = new LegalAidDecision { _dbValue = 1, Name = "toegewezen" },
            Refused = new LegalAidDecision { _dbValue = 2, Name = "afgewezen" },
            NoApplication = new LegalAidDecision { _dbValue = 3, Name = "buiten behandeling" };

        /// <summary>
        /// Yields the five instances in database value order, lazily, on each call.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<LegalAidDecision> GetAll()
        {
            yield return Undefined;
            yield return NoDecision;
            yield return Given;
            yield return Refused;
            yield return NoApplication;
        }

        public static LegalAidDecision GetByDbValue(int value)
        {
            // Searches GetAll() through the inherited overload, passing Undefined as the default;
            // for example, 2 is the _dbValue of Refused.
            return GetByDbValue(value, GetAll(), Undefined);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
