/*
 * Entity list of user permissions, read and written through the shared UserPermissionCrud
 * instance.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
	public class UserPermissionList : GenericEntityList<UserPermissions>
	{
		public UserPermissionList()
		{
			SetCrud(UserPermissionCrud.Instance);
		}
	}
}
