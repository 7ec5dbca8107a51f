/*
 * Abbreviation for activities that also supplies a default factor.
 */
namespace SolneTec.BusinessLayer.Entities
{
    public interface IActivityAbbreviation : IAbbreviation
    {
        decimal DefaultFactor { get; }
    }
}
