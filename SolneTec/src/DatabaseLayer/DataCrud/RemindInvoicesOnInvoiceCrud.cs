/*
 * Binds RemindInvoicesOnInvoiceData to the RemindInvoicesOnInvoice table through the generic Crud
 * base and exposes one shared instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataCrud
{
	class RemindInvoicesOnInvoiceCrud : Crud<RemindInvoicesOnInvoiceData>
	{
		private RemindInvoicesOnInvoiceCrud() { }

		/// <summary>
		/// Built during type initialisation, so Instance is a plain getter.
		/// </summary>
		private static RemindInvoicesOnInvoiceCrud _instance = new RemindInvoicesOnInvoiceCrud();
		public static RemindInvoicesOnInvoiceCrud Instance
		{
			get { return _instance; }
		}

		public override string TableName
		{
			get { return "RemindInvoicesOnInvoice"; }
		}
	}
}
