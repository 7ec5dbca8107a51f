/*
 * Gives a typed list of roles, bound to RoleCrud, with no added members.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class RoleList : GenericEntityList<Role>
    {
        public RoleList()
        {
            SetCrud(RoleCrud.Instance);
        }
    }
}
