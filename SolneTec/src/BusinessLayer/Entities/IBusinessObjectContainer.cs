/*
 * Lets a holder expose and replace a single business object.
 */
using Norlania.BusinessLogic;


namespace SolneTec.BusinessLayer.Entities
{
    public interface IBusinessObjectContainer
    {
        IBusinessObject BusinessObject { set; get; }
    }
}
