#pragma warning disable 1591

using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.Entities
{
	/// <summary>
	/// Read-only name, address and gender values of a person. Every member is get-only, so the
	/// implementing type sets them.
	/// </summary>
	public interface IPerson
	{
		string FormalName { get; }

		string FullName { get; }

		string FullAddress { get; }

		string Surname { get; }

		string LastName { get; }

		string LastNameCommaPrefix { get; }

		string LastNamePrefix { get; }

		string Initials { get; }

		string FirstName { get; }

		string CallName { get; }

		/// <summary>
		/// Salutation for use in WordMerge for keyword SALUTATION:Female:Male
		/// </summary>
		string SalutationFemaleMale { get; }

		/// <summary>
		/// Salutation for use in WordMerge for keyword SALUTATION:Male:Female
		/// </summary>
		string SalutationMaleFemale { get; }

		/// <summary>
		/// Business unit name for use in WordMerge for keyword BUSINESSUNIT
		/// </summary>
		string BusinessUnit { get; }

		Gender Gender { get; }

		bool IsMale { get; }

		bool IsFemale { get; }
	}
}
