/*
 * Links a client to a relationship object together with a data status.
 */
using Norlania.BusinessLogic;


namespace SolneTec.BusinessLayer.Entities
{
    public interface IClientRelationship
    {
        Client Client { get; }
        IObjectClient Relationship { get; }
        DataStatus Status { get; }
    }
}
