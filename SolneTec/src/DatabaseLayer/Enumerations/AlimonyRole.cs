#pragma warning disable 1591

namespace SolneTec.DatabaseLayer.Enumerations
{
	/// <summary>
	/// Possible role a person plays in a client role agreement.
	/// </summary>
	public enum AlimonyRole
	{
		/// <summary>
		/// Unknown role
		/// </summary>
		Undefined = 0,

		/// <summary>
		/// Debtor person
		/// </summary>
		Debtor = 1,

		/// <summary>
		/// Creditor person
		/// </summary>
		Creditor = 2,

		/// <summary>
		/// Child
		/// </summary>
		Child = 3
	}
}
