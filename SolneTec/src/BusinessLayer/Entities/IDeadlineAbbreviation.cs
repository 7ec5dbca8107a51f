/*
 * Abbreviation for deadlines that also supplies a default agenda type.
 */
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    public interface IDeadlineAbbreviation : IAbbreviation
    {
        DatabaseLayer.Enumerations.AgendaType DefaultType { get; }
    }
}
