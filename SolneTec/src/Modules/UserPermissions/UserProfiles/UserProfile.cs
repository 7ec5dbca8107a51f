/*
 * A named permission profile backed by the UserPermissions rows whose profile column equals Name.
 * The rows are loaded once, on the first GetWhiteList or SetWhiteList, and kept in memory.
 * SetWhiteList changes only that in-memory copy, and Save writes each loaded entry back. The
 * static members list the stored profile names followed by the built-in ones, and open a profile
 * by name, returning the built-in profile when the name matches one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.DataAccess.DataCommands;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.Modules.UserPermissions.UserProfiles
{
	public class UserProfile : IUserProfile, IHasGetAndSetWhiteList
	{
		/// <summary>
		/// Null until first access; after loading, it holds both the rows read and any entries
		/// added by SetWhiteList.
		/// </summary>
		private List<SolneTec.BusinessLayer.Entities.UserPermissions> _userPermissionsList;

		public string Name { get; set; }

		private void InitializeUserPermissionsList()
		{
			// Not reloading keeps unsaved changes made by SetWhiteList, which a fresh read would
			// replace.
			if (_userPermissionsList is not null)
			{
				return;
			}

			ReadUserPermissionsFromDatabase();
		}

		private void ReadUserPermissionsFromDatabase()
		{
			_userPermissionsList = new List<SolneTec.BusinessLayer.Entities.UserPermissions>();

			using (var select = CreateSelectUserPermissions())
			{
				select.Execute();

				while (select.Read())
				{
					var userPermissionData = ReadUserPermissionsFromRecord(select);
					_userPermissionsList.Add(userPermissionData);
				}
			}
		}

		private SolneTec.BusinessLayer.Entities.UserPermissions ReadUserPermissionsFromRecord(IDbSelectCommand select)
		{
			var userPermission = new UserPermissionData();
			// Record information and data fields are read into a fresh UserPermissionData, which
			// is then wrapped.
			UserPermissionCrud.Instance.ReadRecordInformation(userPermission.RecordInformation, select);
			UserPermissionCrud.Instance.ReadDataFields(userPermission, select);
			return new SolneTec.BusinessLayer.Entities.UserPermissions(userPermission);
		}

		public void Save()
		{
			WriteUserPermissionsToDatabase();
		}

		private void WriteUserPermissionsToDatabase()
		{
			// The list is null only if neither GetWhiteList nor SetWhiteList ran, so there is
			// nothing to write.
			if (_userPermissionsList is null)
			{
				return;
			}

			foreach (var userPermissions in _userPermissionsList)
			{
				userPermissions.Save();
			}
		}

		private IDbSelectCommand CreateSelectUserPermissions()
		{
			var select = DataCommandFactory.Instance.GetSelectDataCommand();
			select.TableName = "UserPermissions";
			select.Where.AddWhere("UserPermissionsIsDeleted", false);
			// Name must be set before the first load; deleted rows and rows of other profiles are
			// excluded.
			select.Where.AddWhere("UserPermissionsProfile", Name);

			UserPermissionCrud.Instance.SetRecordInformationFields(select);
			UserPermissionCrud.Instance.SetDataFields(select);

			return select;
		}

		public WhiteList GetWhiteList(UserPermissionDataType dataType, UserPermissionAction action)
		{
			InitializeUserPermissionsList();

			// The stored action's DatabaseValue only has to contain the requested one, whereas
			// SetWhiteList needs equal actions; returns null when no entry matches.
			var userPermission = _userPermissionsList.Find(x => x.DataType == dataType && x.Action.DatabaseValue.Contains(action.DatabaseValue));
			return userPermission?.WhiteList;
		}

		public void SetWhiteList(UserPermissionDataType dataType, UserPermissionAction action, WhiteList whiteList)
		{
			InitializeUserPermissionsList();

			var userPermission = _userPermissionsList.Find(x => x.DataType == dataType && x.Action == action);
			if (userPermission is null)
			{
				// New entries have an empty user id and carry Name as their profile, the column
				// the load query filters on.
				userPermission = new SolneTec.BusinessLayer.Entities.UserPermissions
				{
					UserId = Guid.Empty,
					DataType = dataType,
					Action = action,
					WhiteList = whiteList,
					Profile = Name,
				};
				_userPermissionsList.Add(userPermission);
			}
			else
			{
				// Only the in-memory entry changes; Save persists it.
				userPermission.WhiteList = whiteList;
			}
		}

		public static IEnumerable<string> GetAllProfileNames()
		{
			using (var select = DataCommandFactory.Instance.GetSelectDataCommand())
			{
				select.TableName = "UserPermissions";
				// Distinct applies only to stored names; built-in names are appended afterwards,
				// so a stored name equal to a built-in one appears twice.
				select.Distinct = true;

				select.AddField("UserPermissionsProfile");

				select.Where.AddWhere("UserPermissionsIsDeleted", false);
				select.Where.AddWhereIsNotNullOrStringEmpty("UserPermissionsProfile");

				select.Execute();

				while (select.Read())
				{
					// Enumeration is lazy, so the command stays open until the caller finishes or
					// disposes the enumerator.
					yield return select.GetString(0);
				}
			}

			foreach (var profile in BuildInProfiles())
			{
				yield return profile.Name;
			}
		}

		public static IUserProfile OpenProfile(string name)
		{
			// Built-in profiles take priority, so a stored profile with the same name is never
			// opened.
			var buildInProfile = BuildInProfiles().FirstOrDefault(x => x.Name == name);
			if (buildInProfile is not null)
			{
				return buildInProfile;
			}

			// An unknown name gives an empty profile; nothing is read until first use.
			return new UserProfile { Name = name };
		}

		private static IEnumerable<IUserProfile> BuildInProfiles()
		{
			yield return new AllRights();
		}

		public static bool IsBuildInProfile(string name) => BuildInProfiles().Any(x => x.Name == name);
	}
}
