/*
 * Exposes invoice data to templates under Dutch "declaratie.*" names by translating each name to
 * its "invoice.*" counterpart and delegating to InvoiceVariables. The name is lowered before
 * matching, so "Declaratie.Datum" and "declaratie.datum" give the same value. Only the Dutch names
 * are recognised: because this override handles every call, an "invoice.*" name passed to this
 * instance falls into the default error branch.
 */
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
    public class DeclaratieVariables : InvoiceVariables
	{
		#region Constructors

		/// <summary>
		/// Sets the inherited field directly, which relies on InvoiceVariables having an accessible
		/// parameterless constructor and a protected _invoice field.
		/// </summary>
		public DeclaratieVariables(FinalInvoice invoice)
		{
			_invoice = invoice;
		}

		#endregion

		#region Methods

		public override string GetValue(string variableName)
		{
			// Checked before delegating, so a missing invoice gives this class's own error text.
			if (_invoice == null)
			{
				return "ERROR: No invoice set.";
			}

			switch (variableName.ToLower())
			{
				case "declaratie.datum":
					return base.GetValue("invoice.date");
				case "declaratie.nummer":
					return base.GetValue("invoice.number");
				case "declaratie.dossiernummer":
					return base.GetValue("invoice.casenumbers");
				case "declaratie.onzereferentie":
					return base.GetValue("invoice.ourreference");
				case "declaratie.betreft":
					return base.GetValue("invoice.concerning");
				case "declaratie.periodestart":
					return base.GetValue("invoice.periodstart");
				case "declaratie.periodeeind":
					return base.GetValue("invoice.periodend");
				case "declaratie.periodemaanden":
					return base.GetValue("invoice.periodmonth");
				case "declaratie.tijddigitaal":
					return base.GetValue("invoice.timedigital");
				case "declaratie.tijddecimaal":
					return base.GetValue("invoice.timedecimal");
				case "declaratie.tijdtekst":
					return base.GetValue("invoice.timetext");
				case "declaratie.medewerkers":
					return base.GetValue("invoice.employees");
				case "declaratie.advocaat":
					return base.GetValue("invoice.caseowners");
				case "declaratie.periodedagen":
					return base.GetValue("invoice.perioddays");
				case "declaratie.debetnummer":
					return base.GetValue("invoice.debitnumber");
				case "declaratie.debetdatum":
					return base.GetValue("invoice.debitdate");
				case "declaratie.verschotten":
					return base.GetValue("invoice.disbursements");
				case "declaratie.positief":
					return base.GetValue("invoice.positive");
				case "declaratie.negatief":
					return base.GetValue("invoice.negative");
				case "declaratie.nul":
					return base.GetValue("invoice.zero");
				case "declaratie.tebetalen":
					return base.GetValue("invoice.topay");
				case "declaratie.teontvangen":
					return base.GetValue("invoice.toreceive");
				case "declaratie.totaal":
					return base.GetValue("invoice.total");
				case "declaratie.betaal-online-link":
					return base.GetValue("invoice.pay-online-url");
				default:
					// The error echoes the name as it was passed in, with its original casing, not
					// the lowered form used for matching.
					return "ERROR: Unknown variable name '" + variableName + "'.";
			}
		}

		#endregion

		#region Properties

		public override string Prefix
		{
			get
			{
				return "declaratie";
			}
		}

		#endregion
	}
}
