/*
 * A list of ClientIdentification entities whose data access is set to the ClientIdentificationCrud
 * singleton when the list is built.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class ClientIdentificationList : GenericEntityList<ClientIdentification>
    {
        public ClientIdentificationList()
        {
            SetCrud(ClientIdentificationCrud.Instance);
        }
    }
}
