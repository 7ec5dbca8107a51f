/*
 * Profile storage that can both read and replace the whitelist for a pair of data type and action.
 */
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.Modules.UserPermissions.UserProfiles
{
	public interface IHasGetAndSetWhiteList
	{
		WhiteList GetWhiteList(UserPermissionDataType dataType, UserPermissionAction action);
		void SetWhiteList(UserPermissionDataType dataType, UserPermissionAction action, WhiteList whiteList);
	}
}
