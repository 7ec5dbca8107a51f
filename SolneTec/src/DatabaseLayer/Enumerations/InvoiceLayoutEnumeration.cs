namespace SolneTec.DatabaseLayer.Enumerations
{
	/// <summary>
	/// Enumeration to indicate the kind of layout for the invoice.
	/// </summary>
	public enum InvoiceLayoutEnumeration
	{
		/// <summary>
		/// Uses two columns
		/// </summary>
		TableLayout = 1,

		/// <summary>
		/// Uses one column
		/// </summary>
		OneColumnLayout = 2,

		/// <summary>
		/// Group activities or disbursements into group invoice lines
		/// </summary>
		GroupLayout = 3
	}
}
