/*
 * Named profile that gives the whitelist for a data type and action.
 */
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.Modules.UserPermissions.UserProfiles
{
	public interface IUserProfile
	{
		WhiteList GetWhiteList(UserPermissionDataType dataType, UserPermissionAction action);
		string Name { get; }
	}
}
