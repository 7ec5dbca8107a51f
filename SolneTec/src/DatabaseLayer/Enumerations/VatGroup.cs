namespace SolneTec.DatabaseLayer.Enumerations
{
	/// <summary>
	/// Enumeration for turnover and lines to use one total for certain VatGroups
	/// </summary>
	public enum VatGroup
	{
		/// <summary>
		/// All VatGroups
		/// </summary>
		All = 0,
		/// <summary>
		/// All salary VatGroups
		/// </summary>
		Salary = 1,
		/// <summary>
		/// All disbursements VatGroups
		/// </summary>
		Disbursements = 2,
		/// <summary>
		/// All retainers VatGroups
		/// </summary>
		Retainers = 3,
		/// <summary>
		/// Object doesn't use a vat amount
		/// </summary>
		NoVat = 4
	}
}
