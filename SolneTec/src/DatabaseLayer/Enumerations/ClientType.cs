#pragma warning disable 1591

namespace SolneTec.DatabaseLayer.Enumerations
{
	/// <summary>
	/// Kind of client
	/// </summary>
	public enum ClientType
	{
		/// <summary>
		/// Client type not yet defined
		/// </summary>
		Undefined = 0,

		/// <summary>
		/// Private person
		/// </summary>
		PrivatePerson = 1,

		/// <summary>
		/// Company with one contact person 
		/// </summary>
		CompanyOneContact = 2,

		/// <summary>
		/// Company with multiple contact persons
		/// </summary>
		CompanyManyContacts = 3,
	}
}
