namespace SolneTec.Modules.Twinfield.Services.Browse.Data
{
	public class TransactionItem
	{
		/// <summary>
		/// Queries are trimmed to exactly these fields, and the transaction extraction looks up
		/// four of them by name. Removing an entry breaks either that extraction or a filter.
		/// </summary>
		public static readonly string[] NecessaryColumns = new string[]
		{
			"fin.trs.head.number",
			"fin.trs.line.dim2", // customer number
			"fin.trs.line.valuesigned", // invoice total amount
			"fin.trs.line.openbasevaluesigned", // open amount
			"fin.trs.line.modified", // to find last modified
			"fin.trs.line.matchstatus", // paid or not
		};

		public string TransactionNumber { get; set; }

		public string DebtorCode { get; set; }

		public decimal InvoiceTotalAmount { get; set; }

		public decimal OpenAmount { get; set; }
	}
}
