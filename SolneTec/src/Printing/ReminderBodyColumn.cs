using Norlania.Library.Printing;
using SolneTec.BusinessLayer.Entities.Lists;

namespace SolneTec.Printing
{
	/// <summary>
	/// This class overrides the BeforePrint method of ReminderBody so that the reminder will be layed out in a single description column next to the amounts.
	/// </summary>
	public class ReminderBodyColumn : ReminderBody
	{
		public override void BeforePrint(System.Collections.Generic.Dictionary<string, string> bodyProperties)
		{
			base.BeforePrint(bodyProperties);
			// Without a VAT column, description takes all width left after the currency and amount
			// columns.
			_cmxDescriptionColumnWidth = _cmxRightMargin - _cmxLeftMargin - _cmxEuroWidth - _cmxMoneyColumnWidth;
			_subtotal = 0;
			// The enumerators are built here, so this has to run before CreateListPrintableObjects
			// uses them.
			InitializeInvoiceEnumerator();
			InitializePaymentEnumerator();
		}
	}
}
