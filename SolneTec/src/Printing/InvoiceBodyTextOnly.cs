/*
 * Builds a text-only invoice body: a single floating text placed just below the report head, made
 * of the introduction token and the payment conditions token separated by a blank line.
 */
using System;
using System.Collections.Generic;

using Norlania.Library.Printing;

namespace SolneTec.Printing
{
	public class InvoiceBodyTextOnly : InvoiceBody
	{
		#region Constructors

		public InvoiceBodyTextOnly()
		{ }

		#endregion Constructors

		#region Public methods

		/// <summary>
		/// Adds no behaviour beyond the base class.
		/// </summary>
		public override void BeforePrint(Dictionary<string, string> bodyProperties)
		{
			base.BeforePrint(bodyProperties);
		}

		/// <summary>
		/// Starts at the report head height and adds the text only when SetCreateFloatingText
		/// produced one. It returns false on every call.
		/// </summary>
		public override bool CreatePageContent(out ICollection<PrintableObject> result)
		{
			// Create object to fill
			result = new System.Collections.ObjectModel.Collection<PrintableObject>();

			float currentTop = _cmyReportHeadHeight;

			// Text: Introduction, payment conditions
			currentTop = SetCreateFloatingText(out PrintableText introPaymentConditionsText, currentTop, "[%letter.introduction%]" + Environment.NewLine + Environment.NewLine + "[%letter.paymentconditions%]");
			if (introPaymentConditionsText != null)
			{
				result.Add(introPaymentConditionsText);
			}

			return false;
		}

		#endregion Public methods
	}
}
