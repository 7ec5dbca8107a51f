namespace SolneTec.DatabaseLayer.Enumerations
{
	/// <summary>
	/// Different types that a case can have.
	/// Type 'default' may be used when importing existing files,
	/// for which there is no type.
	/// </summary>
	public enum CaseType
	{
		/// <summary>
		/// Undefined type
		/// </summary>
		Undefined = -1,
		/// <summary>
		/// Case of the type default
		/// </summary>
		Default = 0,
		/// <summary>
		/// Case of the type solicitation
		/// </summary>
		Procuraat = 1,
		/// <summary>
		/// Case of the type insolvency
		/// </summary>
		Insolvency = 2,
		/// <summary>
		/// Case of the type internal
		/// </summary>
		Internal = 3,
		/// <summary>
		/// Case of the type debt collection
		/// </summary>
		Incasso = 4
	}
}
