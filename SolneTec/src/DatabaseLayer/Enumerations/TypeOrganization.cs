namespace SolneTec.DatabaseLayer.Enumerations
{
	/// <summary>
	/// Type of organization
	/// </summary>
	public enum TypeOrganization
	{
		/// <summary>
		/// Undefined
		/// </summary>
		Undefined = -1,
		/// <summary>
		/// Company
		/// </summary>
		Company = 0,
		/// <summary>
		/// Private
		/// </summary>
		Private = 1
	}
}
