/*
 * Gives a typed list of third-party payments, loaded and saved through ThirdPartyPaymentCrud, with
 * no added members.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class ThirdPartyPaymentList : GenericEntityList<ThirdPartyPayment>
    {
        public ThirdPartyPaymentList()
        {
            SetCrud(ThirdPartyPaymentCrud.Instance);
        }
    }
}
