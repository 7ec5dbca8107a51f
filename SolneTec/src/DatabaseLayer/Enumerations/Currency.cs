using System.Collections.Generic;
using Norlania.Library.DataTypes;

namespace SolneTec.DatabaseLayer.Enumerations
{
    /// <summary>
    /// Invoice currency as stored in the office setting InvoiceCurrency; an unset setting (0) is
    /// the euro.
    /// </summary>
    public class Currency : DataValue<int>
    {
        public string Symbol { get; private set; }
        public string Iso4217 { get; private set; }

        public static Currency
            Euro = new Currency { _dbValue = 0, Symbol = "€", Iso4217 = "EUR" };

        public static IEnumerable<Currency> GetAll()
        {
            yield return Euro;
        }

        /// <summary>
        /// An integer matching no currency maps to the euro.
        /// </summary>
        public static Currency GetByDbValue(int value)
        {
            return GetByDbValue(value, GetAll(), Euro);
        }

        public override string ToString()
        {
            return Iso4217;
        }
    }
}
