/*
 * Exposes a read-only client for objects that have one.
 */
using Norlania.BusinessLogic;


namespace SolneTec.BusinessLayer.Entities
{
    public interface IHasClient
    {
        Client Client { get; }
    }
}
