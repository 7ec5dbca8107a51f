/*
 * Resolves "invoice.*" template variables to printable strings for the FinalInvoice held in
 * _invoice, which must be set through the constructor or the Invoice property before GetValue is
 * called. GetValue dispatches on the name through a switch. Most cases read invoice fields
 * directly or format them with DateTools and NorlaniaToStringConverter, while the longer texts
 * come from private helpers. Flag variables return "yes" or an empty string so a template can test
 * them as booleans, and a missing invoice or unknown name yields an "ERROR:" text instead of an
 * exception. GetDebitInvoiceIds feeds both debit-invoice texts, and GetAmountToPay is shared by
 * invoice.topay and the online payment link.
 */
using Norlania.Library.Printing;
using Norlania.Library.DataTypes;
using Norlania.Library.DataStructure;
using Norlania.DataAccess;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer;
using Norlania.Library.Converters;
using System;
using System.Collections.Generic;
using SolneTec.Modules.IdealContracts;
using System.Linq;
namespace SolneTec.BusinessLayer.VariableDefinitions
{
	public class InvoiceVariables : IPrintingVariableDefinition
	{
		/// <summary>
		/// Set of strings used when testing booleans.
		/// </summary>
		private const string YES = "yes";

		/// <summary>
		/// The invoice that must be replaced with printed data.
		/// </summary>
		protected FinalInvoice _invoice;

		/// <summary>
		/// Empty constructor, invoice should be set later.
		/// </summary>
		public InvoiceVariables() { }

		/// <summary>
		/// The constructor expecting an invoice.
		/// </summary>
		/// <param name="invoice"></param>
		public InvoiceVariables(FinalInvoice invoice)
		{
			_invoice = invoice;
		}

		/// <summary>
		/// The invoice to be used in printing this document.
		/// </summary>
		public FinalInvoice Invoice
		{
			get
			{
				return _invoice;
			}
			set
			{
				_invoice = value;
			}
		}

		/// <summary>
		/// Gets the value of a certain variable.
		/// </summary>
		/// <param name="variableName">The requested values variable.</param>
		/// <returns>Returns the value.</returns>
		public virtual string GetValue(string variableName)
		{
			// Returns an error text rather than throwing, so a template printed without an invoice
			// shows the problem inline.
			if (_invoice == null)
			{
				return "ERROR: No invoice set.";
			}

			// Matching is case-insensitive, so "Invoice.Date" and "invoice.date" reach the same
			// case, while the unknown-name message still quotes the caller's original spelling.
			string varName = variableName.ToLower();
			switch (varName)
			{
				case "invoice.date":
					return DateTools.ToLongDate(_invoice.Date, _invoice.Language, false);

				case "invoice.number":
					// A concept invoice prints the literal CONCEPT in place of its number.
					return _invoice.IsConcept ? "CONCEPT" : _invoice.Number;

				case "invoice.casenumbers":
					return _invoice.CaseNumbers;

				case "invoice.ourreference":
					return _invoice.OurReference;

				case "invoice.concerning":
					return _invoice.Concerning;

				case "invoice.introduction":
					return _invoice.IntroducingSentence;

				case "invoice.paymentconditions":
					return _invoice.GetClosingSentence();

				case "invoice.periodstart":
					return DateTools.ToLongDate(_invoice.PeriodStart, _invoice.Language, false);

				case "invoice.periodend":
					return DateTools.ToLongDate(_invoice.PeriodEnd, _invoice.Language, false);

				case "invoice.periodmonth":
					return DateTools.CreateMonthlyPeriod(_invoice.PeriodStart, _invoice.PeriodEnd, _invoice.Language);

				case "invoice.timedigital":
					return NorlaniaToStringConverter.MinutesToDigitalClock(_invoice.TotalTime);

				case "invoice.timedecimal":
					return NorlaniaToStringConverter.MinutesToDecimalClock(_invoice.TotalTime);

				case "invoice.timetext":
					return CreateTimeText();

				case "invoice.employees":
					return CreateEmployeesText();

				case "invoice.caseowners":
					return _invoice.CreateResponsibleLawyersText();

				case "invoice.perioddays":
					return DateTools.CreateDailyPeriod(_invoice.PeriodStart, _invoice.PeriodEnd, _invoice.Language);

				case "invoice.hasperiod":
					// Gives "yes" only when both period bounds are valid dates; if either bound is
					// invalid the result is empty.
					if (!DateTools.ValidDate(_invoice.PeriodStart))
						return string.Empty;
					if (!DateTools.ValidDate(_invoice.PeriodEnd))
						return string.Empty;
					return YES;

				case "invoice.debitnumber":
					return CreateDebetInvoiceNumberText();

				case "invoice.debitdate":
					return CreateDebetInvoiceDateText();

				case "invoice.disbursements":
					return CreateDisbursementsText();

				case "invoice.positive":
					// The half-cent thresholds treat totals that round to 0.00 as zero: 0.004 is
					// neither positive nor negative and only invoice.zero gives "yes", while 0.005
					// counts as positive. For any total, exactly one of these three flags is
					// "yes".
					return _invoice.TotalAmount >= 0.005m ? YES : string.Empty;

				case "invoice.negative":
					return _invoice.TotalAmount <= -0.005m ? YES : string.Empty;

				case "invoice.zero":
					return _invoice.TotalAmount < 0.005m && _invoice.TotalAmount > -0.005m ? YES : string.Empty;

				case "invoice.topay":
					// Unlike invoice.total, this adds the amounts of reminded invoices and
					// subtracts visible payments, as computed by GetAmountToPay.
					decimal amountToPay = GetAmountToPay();

					return NorlaniaToStringConverter.MoneyToPrintableString(amountToPay, _invoice.Language);

				case "invoice.toreceive":
					// The sign is flipped so a credit balance prints as a positive amount. For
					// example, a total of -120.00 with 20.00 paid back (a payment of -20.00) gives 100.00.
					decimal amountToReceive = -1 * (_invoice.TotalAmount - _invoice.TotalAmountPaid);
					return NorlaniaToStringConverter.MoneyToPrintableString(amountToReceive, _invoice.Language);

				case "invoice.total":
					return NorlaniaToStringConverter.MoneyToPrintableString(_invoice.TotalAmount, _invoice.Language);

				case "invoice.pay-online-url":
					// The payment contract is looked up by the id of the invoice's sender.
					var contract = IdealContract.GetContract(_invoice.Sender.Id);
					// Item1 of each reminder tuple is a reminded invoice, and the current invoice
					// is appended so that the link covers all of them.
					var invoices = _invoice.GetAllRemindInvoices().Select(i => i.Item1).ToList();
					invoices.Add(_invoice);

					// Invoice numbers are sorted by invoice date, then by number, and joined into
					// one enumeration text that is passed to the contract.
					string invoiceIds = invoices.OrderBy(i => i.Date).ThenBy(i => i.Number).Select(i => i.Number).ToList().CreateEnumerationText("en");

					// The amount sent with the link is the same as the one printed for
					// invoice.topay.
					return contract.GetPayOnlineUrl(GetAmountToPay(), invoiceIds);

				default:
					return "ERROR: Unknown variable name '" + variableName + "'.";
			}
		}

		/// <summary>
		/// The prefix that should be used to identify the variables from this class.
		/// </summary>
		public virtual string Prefix
		{
			get
			{
				return "invoice";
			}
		}

		/// <summary>
		/// Splits TotalTime minutes into whole hours and leftover minutes and emits [%t.…%]
		/// placeholders, choosing singular or plural by count. For example, 125 minutes gives hours
		/// 2 and minutes 5, so "2 [%t.hours%] [%t.and%] 5 [%t.minutes%]". 60 minutes gives "1
		/// [%t.hour%]" with no conjunction, and 0 minutes gives an empty string.
		/// </summary>
		private string CreateTimeText()
		{
			int totalMinutes = _invoice.TotalTime;
			int hours = (int)Math.Floor((decimal)totalMinutes / 60m);
			int minutes = totalMinutes - (hours * 60);

			string result = "";
			if (hours == 1)
				result += "1 [%t.hour%]";
			if (hours > 1)
				result += hours.ToString() + " [%t.hours%]";
			if (hours > 0 && minutes > 0)
				result += " [%t.and%] ";

			if (minutes == 1)
				result += "1 [%t.minute%]";
			if (minutes > 1)
				result += minutes.ToString() + " [%t.minutes%]";

			return result;
		}

		/// <summary>
		/// Collects employees from activities and from the cases of fixed turnovers, and separately
		/// the case owners of those cases. It then lists the distinct names, case owners first and
		/// then by DateFirstOath, joined with the [%t.and%] placeholder.
		/// </summary>
		private string CreateEmployeesText()
		{
			var involvedEmployees = new Set<Employee>();
			var caseOwners = new Set<Employee>();

			involvedEmployees.AddRange(_invoice.GetActivityEmployeeIds().Select(employeeId => EmployeeCache.Instance.GetById(employeeId)));

			involvedEmployees.AddRange(_invoice.GetAllFixedTurnovers().Select(turnover => turnover.CaseId).Distinct().Select(caseId => EmployeeCache.Instance.GetByCaseId(caseId)));

			caseOwners.AddRange(_invoice.GetActivityCaseIds().Select(caseId => EmployeeCache.Instance.GetByCaseId(caseId)));

			caseOwners.AddRange(_invoice.GetAllFixedTurnovers().Select(turnover => turnover.CaseId).Distinct().Select(caseId => EmployeeCache.Instance.GetByCaseId(caseId)));

			var employeeNames = new Set<string>();
			// Null entries are dropped before sorting, because the ordering reads DateFirstOath
			// from each employee.
			involvedEmployees.Remove(null);
			// OrderByDescending on a boolean puts true first, so case owners lead the list. The
			// no-break names keep each full name together on one line.
			employeeNames.AddRange(involvedEmployees.OrderByDescending(employee => caseOwners.Contains(employee)).ThenBy(employee => employee.DateFirstOath).Select(employee => StringTools.MakeNoBreakString(employee.FullName)).Distinct());

			return employeeNames.CreateEnumerationText("[%t.and%]");
		}

		/// <summary>
		/// Gathers the distinct DebetInvoiceId values from invoiced activities, invoiced
		/// disbursements and fixed turnovers, skipping any source that is null or empty. Guid.Empty
		/// entries are removed at the end, so they never reach Invoice.CreateInstance.
		/// </summary>
		private Set<Guid> GetDebitInvoiceIds()
		{
			var ids = new Set<Guid>();

			var invoicedActivities = _invoice.InvoicedActivities;
			if (invoicedActivities != null && invoicedActivities.Count > 0)
			{
				foreach (var invoicedActivity in invoicedActivities)
				{
					ids.Add(invoicedActivity.DebetInvoiceId);
				}
			}

			var invoicedDisbursements = _invoice.InvoicedDisbursements;
			if (invoicedDisbursements != null && invoicedDisbursements.Count > 0)
			{
				foreach (var invoicedDisbursement in invoicedDisbursements)
				{
					ids.Add(invoicedDisbursement.DebetInvoiceId);
				}
			}

			var fixedTurnovers = _invoice.GetAllFixedTurnovers();
			if (fixedTurnovers != null && fixedTurnovers.Count > 0)
			{
				foreach (var fixedTurnover in fixedTurnovers)
				{
					ids.Add(fixedTurnover.DebetInvoiceId);
				}
			}

			ids.Remove(Guid.Empty);

			return ids;
		}

		/// <summary>
		/// Resolves each debit invoice id to its number. Ids whose data cannot be found are skipped
		/// silently, so the text lists only invoices that could be loaded, and the Set removes
		/// duplicate numbers.
		/// </summary>
		private string CreateDebetInvoiceNumberText()
		{
			var results = new Set<string>();

			var ids = GetDebitInvoiceIds();
			foreach (Guid id in ids)
			{
				try
				{
					var invoice = Entities.Invoice.CreateInstance(id);
					results.Add(invoice.Number);
				}
				catch (DataNotFoundException)
				{
					//Found an invoice id from which the data is not available, unable to resolve to actual invoice
				}
			}

			return results.CreateEnumerationText("[%t.and%]");
		}

		/// <summary>
		/// Works like the debit-number text but prints each debit invoice's date through
		/// ToLongDutchDate, rather than the invoice language that invoice.date uses.
		/// </summary>
		private string CreateDebetInvoiceDateText()
		{
			var results = new Set<string>();

			var ids = GetDebitInvoiceIds();
			foreach (Guid id in ids)
			{
				try
				{
					var invoice = Entities.Invoice.CreateInstance(id);
					results.Add(DateTools.ToLongDutchDate(invoice.Date, false));
				}
				catch (DataNotFoundException)
				{
					//Found an invoice id from which the data is not available, unable to resolve to actual invoice
				}
			}

			return results.CreateEnumerationText("[%t.and%]");
		}

		/// <summary>
		/// Joins the distinct descriptions of the invoiced disbursements with the [%t.and%]
		/// placeholder. With no disbursements it passes an empty set to CreateEnumerationText.
		/// </summary>
		private string CreateDisbursementsText()
		{
			var results = new Set<string>();

			var invoicedDisbursements = _invoice.InvoicedDisbursements;
			if (invoicedDisbursements != null && invoicedDisbursements.Count > 0)
			{
				foreach (var invoicedDisbursement in invoicedDisbursements)
				{
					results.Add(invoicedDisbursement.Description);
				}
			}

			return results.CreateEnumerationText("[%t.and%]");
		}

		/// <summary>
		/// Adds the amounts of reminded invoices (Item2) to the total, then subtracts visible
		/// payments of the indicative-date and third-party-account types. For example, a total of
		/// 500 with one reminder of 200 and payments of 100 and 50 gives 550.
		/// </summary>
		private decimal GetAmountToPay()
		{
			return _invoice.TotalAmount + _invoice.GetAllRemindInvoices().Sum(x => x.Item2)
				- InvoiceLogic.GetVisibleOnInvoicePayments(_invoice.Id, DatabaseLayer.Enumerations.PaymentType.PaymentIndicativeDate).Sum(x => x.Amount)
				- InvoiceLogic.GetVisibleOnInvoicePayments(_invoice.Id, DatabaseLayer.Enumerations.PaymentType.ThirdPartyAccount).Sum(x => x.Amount);
		}

	}
}
