/*
 * Holds a fee policy row. FeePolicyType is derived from the stored int Type through GetByDbValue
 * on every read.
 */
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataGridReaders.Dto
{
    public class FeePolicyDto
    {
        public int Type { get; set; }
        public string Name { get; set; }
        public decimal FixedPrice { get; set; }

        public FeePolicyType FeePolicyType { get { return FeePolicyType.GetByDbValue(Type); } }
    }
}
