#pragma warning disable 1591

namespace SolneTec.DatabaseLayer.Enumerations
{
	/// <summary>
	/// Enumeration for sending method types.
	/// </summary>
	public enum SendingMethodType
	{
		/// <summary>
		/// Sending invoices by email
		/// </summary>
		SendByEmail = 1,
		/// <summary>
		/// Sending published invoices to external service econnect
		/// </summary>
		SendToEconnect = 2,
		/// <summary>
		/// Sending published invoices to external service metrix
		/// </summary>
		SendToMetrix = 3,
		/// <summary>
		/// Sending published invoices to printer
		/// </summary>
		PrintOnPaper = 4,
		/// <summary>
		/// Sending published invoices to file
		/// </summary>
		SaveToFile = 5
	}
}
