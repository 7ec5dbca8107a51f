/*
 * Gives an object a single readable and writable memo text.
 */
using Norlania.BusinessLogic;

namespace SolneTec.BusinessLayer.Entities
{
    public interface IHasMemo
    {
        string Memo { get; set; }
    }
}
