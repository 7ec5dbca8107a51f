using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes
{
	/// <summary>
	/// Interface for records in table 'users'
	/// </summary>
	public interface IUserData : IGenderUserData
	{
		#region Personalia

		/// <summary>
		/// True if user is active and may log in to software
		/// </summary>
		DataField<bool> IsActive { get; }

		/// <summary>
		/// Name of person
		/// </summary>
		DataStringField Name { get; }

		/// <summary>
		/// Person acronym. Will be used as 'initials'
		/// </summary>
		DataStringField Code { get; }

		/// <summary>
		/// Password that a person must use to log in to the software
		/// </summary>
		DataStringField Password { get; }

		/// <summary>
		/// Kind of access rights that this person has on support code level
		/// </summary>
		/// <seealso cref="LawyerPermission"/>
		DataField<LawyerPermission> UserRights { get; }

		/// <summary>
		/// Phone number of person
		/// </summary>
		DataStringField PhoneNumber { get; }

		/// <summary>
		/// Email of person
		/// </summary>
		DataStringField Email { get; }

		#endregion
	}
}
