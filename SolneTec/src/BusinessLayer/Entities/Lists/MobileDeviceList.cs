/*
 * Typed list of MobileDevice entities whose constructor binds it to the MobileDeviceCrud
 * singleton.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class MobileDeviceList : GenericEntityList<MobileDevice>
    {
        public MobileDeviceList()
        {
            SetCrud(MobileDeviceCrud.Instance);
        }
    }
}
