using System.Linq;
using Norlania.Library.DataTypes;

using Internationalization;

using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.Modules.UserPermissions;
using SolneTec.Modules.UserPermissions.UserProfiles;

namespace SolneTec.BusinessLayer.Entities
{
	public abstract class User : GenderUser
	{
		#region Abstract Properties

		public abstract bool IsBillableUser { get; }

		protected override IGenderUserData GenderData { get => Data; set => Data = (IUserData)value; }

		#endregion // Abstract Properties

		/// <summary>
		/// Compares hashes of the trimmed input, so surrounding whitespace never matters, and an
		/// empty or all-blank password matches only an empty stored hash.
		/// </summary>
		public bool ValidatePassword(string password) 
			=> GetPasswordHash(password).Equals(PasswordHash);

		#region Concrete Methods

		/// <summary>
		/// Change password
		/// </summary>
		/// <param name="oldPassword">
		/// The old password of the Advocaat.
		/// </param>
		/// <param name="newPassword">
		/// The new password for the Advocaat.
		/// </param>
		/// <returns>
		/// Boolean value that represents whether the actio has been successful.
		/// If the password is set, it returns true. If the password if refused
		/// or the action faild, it will return false
		/// </returns>
		public bool SetNewPassword(string oldPassword, string newPassword)
		{
			if (!ValidatePassword(oldPassword))
			{
				return false;
			}
			// Trimmed here as well as in GetPasswordHash, so the stored hash matches what
			// ValidatePassword computes later.
			newPassword = newPassword.Trim();
			// A blank new password stores an empty hash, after which HasPassword reports false.
			PasswordHash = GetPasswordHash(newPassword);
			return true;
		}

		/// <summary>
		/// What this user may do with a data type: the user's own row for it (its stored action may
		/// name several), else the profile a row of the user names, else everything, as a NULL
		/// whitelist means.
		/// </summary>
		public WhiteList GetWhiteList(UserPermissionDataType dataType, UserPermissionAction action)
		{
			var permissions = new UserPermissionList();
			permissions.ReadList(new UserPermissionFilter { UserId = Id });
			WhiteList whiteList = permissions.FirstOrDefault(p => p.DataType == dataType && p.Action.DatabaseValue.Contains(action.DatabaseValue))?.WhiteList;
			UserPermissions profileRow = permissions.FirstOrDefault(p => !string.IsNullOrEmpty(p.Profile));
			if (whiteList == null && profileRow != null)
			{
				whiteList = UserProfile.OpenProfile(profileRow.Profile).GetWhiteList(dataType, action);
			}
			return whiteList ?? new WhiteList { Type = WhiteList.WhiteListType.All };
		}

		#endregion // Concrete Methods

		#region Properties

		public System.Guid Id => Data.RecordInformation.Id;

		public string FullName { get => Data.Name.Value; set => Data.Name.Value = value; }

		public string ShortName { get => Data.Code.Value; set => Data.Code.Value = value; }

		public string PhoneNumber { get => Data.PhoneNumber.Value; set => Data.PhoneNumber.Value = value; }

		public string Email { get => Data.Email.Value; set => Data.Email.Value = value; }

		public string CodeAndFullName => StringTools.JoinSkipEmpty(" - ", ShortName, FullName);

		public bool IsActive { get => Data.IsActive.Value; set => Data.IsActive.Value = value; }

		public LawyerPermission UserRights { get => Data.UserRights.Value; set => Data.UserRights.Value = value; }

		public bool HasPassword => !string.IsNullOrWhiteSpace(PasswordHash);
		
		private string PasswordHash { get => Data.Password.Value; set => Data.Password.Value = value; }

		#endregion // Properties

		protected virtual IUserData Data { get; set; }

		public override string ToString() => CodeAndFullName;

		/// <summary>
		/// Removes each title wherever it occurs in the name, not only at the start; the dotted and
		/// undotted forms are listed separately because both occur, and case must match.
		/// </summary>
		public string NameWithoutTitles => StringTools.MultiReplace(FullName, new[] {
			"mr. ", "mr ", "mw ", "mw. ", "mevr ", "mevr. ", "dr. ", "drs. ",
			" LLM", "ing ", "ing. ", "ir ", "ir. " }, string.Empty);

		#region Helper Methods

		private string GetPasswordHash(string password)
		{
			password = password.Trim();
			// Blank input yields an empty string instead of a hash so that "no password" stays
			// distinguishable through HasPassword.
			return string.IsNullOrEmpty(password) ? string.Empty : Tools.Instance.GetHashFromString(password);
			
		}
		#endregion // Helper Methods

	}
}
