/*
 * Translates Dutch "herinnering.*" template names, compared in lower case, into the "reminder.*"
 * names understood by ReminderVariables for one reminder.
 */
using System;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
    public class HerinneringVariables : ReminderVariables
	{
		#region Constructors

		public HerinneringVariables(Reminder reminder)
		{
			// Fills the inherited field directly, which needs a protected reminder field and an
			// accessible parameterless base constructor.
			_reminder = reminder;
		}

		#endregion

		#region IPrintingVariableDefinition Members

		public override string GetValue(string variableName)
		{
			if (_reminder == null)
			{
				return "ERROR: Reminder not set";
			}

			switch (variableName.ToLower())
			{
				// "head" and "kop" are both accepted and give the same reminder heading.
				case "herinnering.head":
				case "herinnering.kop":
					return base.GetValue("reminder.head");
				case "herinnering.declaraties":
					return base.GetValue("reminder.invoices");
				case "herinnering.declaratiedata":
					return base.GetValue("reminder.invoicedates");
				case "herinnering.bedrag":
					return base.GetValue("reminder.amount");
				case "herinnering.eerdereherinneringen":
					return base.GetValue("reminder.earlierreminders");
				case "herinnering.incassokosten":
					return base.GetValue("reminder.collectioncost");
				case "herinnering.betalingstermijn":
					return base.GetValue("reminder.paymentterm");
				default:
					return "ERROR: Unknown variable name '" + variableName + "'.";
			}
		}

		public override string Prefix
		{
			get
			{
				return "herinnering";
			}
		}

		#endregion
	}
}
