/*
 * Holds an invoice's amounts; AmountToPay is TotalAmount minus AmountPaid, computed on each read.
 */
namespace SolneTec.Modules.Twinfield
{
	using System;

	public class UploadedInvoice
	{
		public Guid Id { get; set; }

		public DateTime InvoiceDate { get; set; }

		public string InvoiceNumber { get; set; }

		public decimal TotalAmount { get; set; }

		private decimal _amountPaid;

		public decimal AmountPaid
		{
			get {
				// A stored value below -300000000 reads as 0, so with TotalAmount 100 AmountToPay
				// gives 100; the setter keeps the raw value.
				if (_amountPaid >= -300000000)
					return _amountPaid;
				else
					return 0.0M;
			}
			set { _amountPaid = value; }
		}

		public decimal AmountToPay { get { return (TotalAmount - AmountPaid); } }

		public string TwinfieldTransactionNumber { get; set; }

		public string DebtorCode { get; set; }
	}
}
