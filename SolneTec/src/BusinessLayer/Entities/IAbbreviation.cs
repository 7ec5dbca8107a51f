using Norlania.BusinessLogic;


namespace SolneTec.BusinessLayer.Entities
{
    /// <summary>
    /// Can not have a setter, because otherwise EntityController does not work. (can not cast Code to [most derived type] to set it).
    /// </summary>
    public interface IAbbreviation : IBusinessObject
    {
        /// <summary>
        /// Short code by which the abbreviation is picked.
        /// </summary>
        string Code { get; }
        string Name { get; }
    }
}
