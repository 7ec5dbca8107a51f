/*
 * Built-in profile that grants everything: for any data type and action it returns a new WhiteList
 * of type All. Its name is translated, and UserProfile.OpenProfile matches profiles by that name.
 */
using Norlania.DataAccess.DataCommands;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.Modules.UserPermissions.UserProfiles
{
	public class AllRights : IUserProfile
	{
		public string Name => Internationalization.I.T("Alle rechten");

		public WhiteList GetWhiteList(UserPermissionDataType dataType, UserPermissionAction action) =>
			new() { Type = WhiteList.WhiteListType.All };
	}
}
