namespace SolneTec.BusinessLayer
{
    /// <summary>
    /// How interest is calculated: three statutory methods and two contract-based methods.
    /// </summary>
    public enum InterestMethod
    {
        /// <summary>
        /// Effectieve rente, samengesteld berekend over de totale uitstaande hoofdsom over de totale periode.
        /// </summary>
        StatutoryEffectiveCompound,

        /// <summary>
        /// Maandelijkse rente, samengesteld berekend over de uitstaande hoofdsom verhoogd met de rente van de voorgaande maanden.
        /// </summary>
        StatutoryCapitalizedCompound,

        /// <summary>
        /// Vijf een kwart procent rente, samengesteld zoals afgesproken in een arrest.
        /// </summary>
        StatutorySvenSauerAndKluwer,

        /// <summary>
        /// Interest based on the contract, calculated for the entire period and applied per day.
        /// </summary>
        ContractEffectiveCompound,

        /// <summary>
        /// Interest based on the contract, calculated per month and applied per last day of the month.
        /// </summary>
        ContractSimpleInterestPerFullMonth
    }
}
