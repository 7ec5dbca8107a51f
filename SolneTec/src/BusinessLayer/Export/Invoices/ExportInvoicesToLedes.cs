/*
 * Builds a LEDES XML invoice file from one final invoice and saves it to the path given at
 * construction. CreateExportFile builds the tree top-down: the root holds a firm element, which
 * nests a client and an invoice, with one matter per case holding tax summaries, timekeepers, fees
 * and expenses, and the root also gets one tax element per distinct VAT rate. Money and tax
 * figures are summed from the invoice's activities and disbursements, and rates are linked across
 * elements by the identifier GetTaxId produces. Every element gets a file_item_nbr from the shared
 * _fileCounter, numbered in the order elements are created.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.Export.Invoices
{
	public class ExportInvoicesToLedes : ExportInvoicesToAccountingSystem
	{
		/// <summary>
		/// The single invoice being exported; every builder method below reads its data from here.
		/// </summary>
		private readonly FinalInvoice _finalInvoice;
		private string _appVersion;
		/// <summary>
		/// Running item number shared by every CreateFileItemNbrElement call; it starts at zero and
		/// nothing in this class resets it, so a second CreateExportFile call continues numbering
		/// where the first stopped.
		/// </summary>
		private int _fileCounter;

		public ExportInvoicesToLedes(FinalInvoice finalInvoice, string appVersion, string fullName)
		{
			// _fileName is what CreateExportFile saves to, so fullName must be the complete output
			// path.
			_fileName = fullName;
			_finalInvoice = finalInvoice;
			_appVersion = appVersion;
		}

		public override void CreateExportFile()
		{
			XmlDocument doc = CreateEmptyXmlDocumentWithDeclaration();
			XmlElement rootElement = CreateRootElement(doc);
			doc.AppendChild(rootElement);

			// Nothing reaches disk until the whole tree has been built; a failure while building
			// leaves no file written by this call.
			doc.Save(_fileName);
		}

		private XmlDocument CreateEmptyXmlDocumentWithDeclaration()
		{
			var doc = new XmlDocument();
			XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", null);
			// DocumentElement is still null here, so InsertBefore places the declaration as the
			// document's first child, ahead of the root appended later.
			doc.InsertBefore(dec, doc.DocumentElement);

			return doc;
		}

		private XmlElement CreateRootElement(XmlDocument doc)
		{
			XmlAttribute xmlns = doc.CreateAttribute("xmlns");
			xmlns.Value = "http://www.ledes.org/ledes20.xsd";

			XmlElement ledesXml = doc.CreateElement("ledesxml");
			ledesXml.SetAttributeNode(xmlns);
			ledesXml.AppendChild(CreateFirmElement(doc));
			// Tax elements are appended after the firm subtree is fully built, so their
			// file_item_nbr values are higher than every number inside firm.
			AppendTaxElements(doc, ledesXml);

			return ledesXml;
		}

		private XmlElement CreateFirmElement(XmlDocument doc)
		{
			var firmNode = doc.CreateElement("firm");
			// VAT and trade register numbers are reduced to letters and digits before they are
			// used as identifiers.
			firmNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "lf_vendor_id", StringTools.StripAllNonAlphanumericChars(_finalInvoice.Sender.VatNumber)));
			firmNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "lf_id", StringTools.StripAllNonAlphanumericChars(_finalInvoice.Sender.TradeRegisterNumber)));

			string senderName = _finalInvoice.Sender.SenderName;
			// When the sender is an Employee, its full name replaces SenderName as the firm name.
			if (_finalInvoice.Sender is Employee)
			{
				senderName = ((Employee)_finalInvoice.Sender).FullName;
			}
			firmNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "lf_name", StringTools.CutStringOnMaxLength(senderName, 60)));

			// The firm address comes from office configuration settings; each value is cut here
			// and cut again to the same limit inside CreateAddressElement, which changes nothing
			// the second time.
			firmNode.AppendChild(CreateAddressElement(doc, "lf_address", StringTools.CutStringOnMaxLength(Configuration.Instance.GetSettingAsString("OfficeAddress"), 60), StringTools.CutStringOnMaxLength(Configuration.Instance.GetSettingAsString("OfficeTown"), 40), StringTools.CutStringOnMaxLength(Configuration.Instance.GetSettingAsString("OfficePostcode"), 20), StringTools.CutStringOnMaxLength(Configuration.Instance.GetSettingAsString("OfficePhone"), 20)));
			firmNode.AppendChild(CreateContactElement(doc, "lf_billing_contact"));
			firmNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "source_app", "Ixmemex"));
			firmNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "app_version", StringTools.CutStringOnMaxLength(_appVersion, 10)));
			// The firm's own item number is taken before CreateClientElement runs, so it is lower
			// than every number in the client subtree.
			firmNode.AppendChild(CreateFileItemNbrElement(doc));
			firmNode.AppendChild(CreateClientElement(doc));

			return firmNode;
		}

		private XmlElement CreateAddressElement(XmlDocument doc, string element, string address, string city, string postcode, string phone)
		{
			var addressNode = doc.CreateElement(element);
			addressNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "address_1", StringTools.CutStringOnMaxLength(address, 60)));
			addressNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "city", StringTools.CutStringOnMaxLength(city, 40)));
			// State is always written empty and country is fixed, for both the firm and the client
			// address.
			addressNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "state_province", string.Empty));
			addressNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "zip_postal_code", StringTools.CutStringOnMaxLength(postcode, 20)));
			addressNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "country", "Netherlands"));
			addressNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "phone", StringTools.CutStringOnMaxLength(phone, 20)));

			return addressNode;
		}

		private XmlElement CreateContactElement(XmlDocument doc, string element)
		{
			var contactNode = doc.CreateElement(element);
			contactNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "contact_lname", "Smit"));
			contactNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "contact_fname", "Pieter"));
			contactNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "contact_email", "billing@lawfirm.example"));

			return contactNode;
		}

		private XmlElement CreateClientElement(XmlDocument doc)
		{
			var clientNode = doc.CreateElement("client");
			clientNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "cl_id", "Example Client B.V."));
			// Only this client field comes from the invoice; it repeats the stripped sender VAT
			// number also written as lf_vendor_id, while the other client fields are fixed values.
			clientNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "cl_lf_id", StringTools.StripAllNonAlphanumericChars(_finalInvoice.Sender.VatNumber)));
			clientNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "cl_name", "Example Client"));
			clientNode.AppendChild(CreateAddressElement(doc, "cl_address", "Example Street 1", "Amsterdam", "1000 AA", "+31 (0) 20 000 00 00"));
			clientNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "cl_tax_id", "NL000000000B01"));
			clientNode.AppendChild(CreateFileItemNbrElement(doc));
			clientNode.AppendChild(CreateInvoiceElement(doc));

			return clientNode;
		}

		private XmlElement CreateInvoiceElement(XmlDocument doc)
		{
			var invoiceNode = doc.CreateElement("invoice");
			invoiceNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "inv_id", StringTools.CutStringOnMaxLength(_finalInvoice.Number, 20)));
			invoiceNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "inv_date", _finalInvoice.Date.ToString("yyyy-MM-dd")));
			invoiceNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "inv_currency", "EUR"));
			invoiceNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "inv_start_date", GetInvoiceStartDate().ToString("yyyy-MM-dd")));
			invoiceNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "inv_end_date", GetInvoiceEndDate().ToString("yyyy-MM-dd")));
			invoiceNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "inv_desc", StringTools.CutStringOnMaxLength(_finalInvoice.IntroducingSentence, 255)));
			// Written as zero for now and rewritten at the end of this method, once every matter
			// has reported its tax; the variable keeps the element reachable for that rewrite.
			var invoiceTax = XmlTools.CreateXmlTextElement(doc, "inv_total_tax", ToLedesMoney(0.0m));
			invoiceNode.AppendChild(invoiceTax);
			invoiceNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "inv_total_tax_other_iso", ToLedesMoney(0.0m)));
			// Net due comes straight from TotalAmount and is not rebuilt from the matter totals
			// below.
			invoiceNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "inv_total_net_due", ToLedesMoney(_finalInvoice.TotalAmount)));
			invoiceNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "inv_total_net_due_other_iso", ToLedesMoney(0.0m)));
			invoiceNode.AppendChild(CreateFileItemNbrElement(doc));

			decimal sumFees = 0m;
			// Case ids from activities come first, then those from disbursements; Distinct keeps
			// first-seen order, so matters follow the order cases first appear, and a case with
			// only disbursements still gets a matter.
			List<Guid> caseIds = _finalInvoice.InvoicedActivities.Select(activity => activity.CaseId).ToList();
			caseIds.AddRange(_finalInvoice.InvoicedDisbursements.Select(disbursement => disbursement.CaseId));
			foreach (Guid caseId in caseIds.Distinct())
			{
				decimal invoiceTaxForCase;
				invoiceNode.AppendChild(CreateMatterElement(doc, caseId, out invoiceTaxForCase));
				sumFees += invoiceTaxForCase;
			}

			// Replaces the placeholder text with the summed tax: matters reporting 210 and 63 give
			// 273.0000.
			invoiceTax.FirstChild.Value = ToLedesMoney(sumFees);

			return invoiceNode;
		}

		private XmlElement CreateMatterElement(XmlDocument doc, Guid caseId, out decimal invoiceTax)
		{
			XmlElement matterNode = doc.CreateElement("matter");
			Case matter = new Case(caseId);
			IEnumerable<InvoicedActivity> invoicedActivities = _finalInvoice.InvoicedActivities.Where(activity => activity.CaseId == caseId);
			IEnumerable<InvoicedDisbursement> invoicedDisbursements = _finalInvoice.InvoicedDisbursements.Where(disbursement => disbursement.CaseId == caseId);

			// The invoice-level reference wins; only when it is blank is the client's reference on
			// this case's relationship used.
			string clientMatterNumber = _finalInvoice.YourReference;
			if (string.IsNullOrWhiteSpace(clientMatterNumber))
			{
				clientMatterNumber = matter.GetClientRelationshipByClientId(_finalInvoice.ClientId).Relationship.YourReference;
			}
			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "cl_matter_id", StringTools.CutStringOnMaxLength(clientMatterNumber, 25)));
			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "lf_matter_id", StringTools.CutStringOnMaxLength(matter.Number, 25)));
			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "matter_name", StringTools.CutStringOnMaxLength(matter.Name, 255)));

			List<XmlNode> taxSummaryNodes = new List<XmlNode>();
			decimal taxOnFees = 0.0m;
			decimal taxOnExpense = 0.0m;
			// One tax summary per distinct VAT rate in this case, gathered from both activities
			// and disbursements; rates are fractions such as 0.21.
			List<Decimal> vats = invoicedActivities.Select(activity => activity.VatPercentage).ToList();
			vats.AddRange(invoicedDisbursements.Select(disbursement => disbursement.VatPercentage));
			foreach (decimal vat in vats.Distinct())
			{
				decimal taxFeesForVat;
				decimal taxExpensesForVat;
				// Summaries are built before the matter totals because those totals need the tax
				// they return; they are appended later, after this matter's own file_item_nbr, so
				// their item numbers are lower than it even though they follow it in the file.
				taxSummaryNodes.Add(CreateTaxSummaryElement(doc, caseId, vat, out taxFeesForVat, out taxExpensesForVat));
				taxOnFees += taxFeesForVat;
				taxOnExpense += taxExpensesForVat;
			}

			// Returned through the out parameter so CreateInvoiceElement can add it into
			// inv_total_tax.
			invoiceTax = taxOnFees + taxOnExpense;

			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "matter_billing_type", "TM"));
			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "matter_final_bill", "N"));
			decimal sumFees = invoicedActivities.Sum(activity => activity.Amount);
			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "matter_total_detail_fees", ToLedesMoney(sumFees)));
			decimal sumDisbursements = invoicedDisbursements.Sum(disbursement => disbursement.AmountInvoiced);
			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "matter_total_detail_exp", ToLedesMoney(sumDisbursements)));
			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "matter_disc_credit_fees", ToLedesMoney(0.0m)));
			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "matter_disc_credit_exp", ToLedesMoney(0.0m)));
			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "matter_disc_cred_total", ToLedesMoney(0.0m)));
			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "matter_perc_shar_fees", ToLedesPercent2(1.0m)));
			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "matter_perc_shar_exp", ToLedesPercent2(1.0m)));
			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "matter_tax_on_fees", ToLedesMoney(taxOnFees)));
			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "matter_tax_on_exp", ToLedesMoney(taxOnExpense)));

			// The value written as net fees is the fee total plus its tax: fees of 1000 at 0.21
			// give 1210.0000; net expenses are built the same way and total due adds the two.
			decimal totalFeesExclTax = taxOnFees + sumFees;
			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "matter_net_fees", ToLedesMoney(totalFeesExclTax)));

			decimal totalExpensesExclTax = taxOnExpense + sumDisbursements;
			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "matter_net_exp", ToLedesMoney(totalExpensesExclTax)));
			matterNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "matter_total_due", ToLedesMoney(totalFeesExclTax + totalExpensesExclTax)));
			matterNode.AppendChild(CreateFileItemNbrElement(doc));

			foreach (XmlNode taxSummary in taxSummaryNodes)
			{
				matterNode.AppendChild(taxSummary);
			}
			// Timekeepers come after the tax summaries and before the individual fees and
			// expenses.
			AppendTimeKeeperElements(doc, matterNode, invoicedActivities);

			// Fees and then expenses are each sorted by date; OrderBy is stable, so items on the
			// same date keep their invoice order.
			foreach (var fee in invoicedActivities.OrderBy(activity => activity.Date))
			{
				matterNode.AppendChild(CreateFeeElement(doc, fee));
			}
			foreach (var expence in invoicedDisbursements.OrderBy(disbursement => disbursement.Date))
			{
				matterNode.AppendChild(CreateExpenceElement(doc, expence));
			}

			return matterNode;
		}

		private void AppendTimeKeeperElements(XmlDocument doc, XmlElement matter, IEnumerable<InvoicedActivity> invoicedActivities)
		{
			if (invoicedActivities == null)
			{
				return;
			}

			var employees = new List<Guid>();
			// One tksum per distinct EmployeeId in first-seen order; its rate is the HourFee of
			// that employee's first activity, so later activities at another rate do not change
			// it.
			foreach (var activity in invoicedActivities)
			{
				if (!employees.Contains(activity.EmployeeId))
				{
					employees.Add(activity.EmployeeId);
					matter.AppendChild(CreateTkSumElement(doc, new LedesTimekeeper(activity.Employee), activity.HourFee));
				}
			}

			// A matter without activities still gets one placeholder timekeeper at rate 0, so
			// every matter reaching this point has at least one tksum.
			if (employees.Count == 0)
			{
				matter.AppendChild(CreateTkSumElement(doc, new LedesTimekeeper(null), 0m));
			}
		}

		private XmlElement CreateTkSumElement(XmlDocument doc, LedesTimekeeper timekeeper, decimal rate)
		{
			var tkSumNode = doc.CreateElement("tksum");
			tkSumNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "tk_id", timekeeper.Id));
			// Only the last name is cut, to 30 characters; id and first name are written as the
			// timekeeper holds them.
			tkSumNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "tk_lname", StringTools.CutStringOnMaxLength(timekeeper.LastName, 30)));
			tkSumNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "tk_fname", timekeeper.FirstName));
			tkSumNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "tk_level", timekeeper.Level));
			tkSumNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "tk_rate", ToLedesMoney(rate)));
			tkSumNode.AppendChild(CreateFileItemNbrElement(doc));

			return tkSumNode;
		}

		private XmlElement CreateFeeElement(XmlDocument doc, InvoicedActivity invoicedActivity)
		{
			// A timekeeper is built again for each fee from its employee, so the tk_id and
			// tk_level here match the tksum written for the same employee.
			var timekeeper = new LedesTimekeeper(invoicedActivity.Employee);

			var fee = doc.CreateElement("fee");
			fee.AppendChild(XmlTools.CreateXmlTextElement(doc, "charge_date", invoicedActivity.Date.ToString("yyyy-MM-dd")));
			fee.AppendChild(XmlTools.CreateXmlTextElement(doc, "tk_id", timekeeper.Id));
			fee.AppendChild(XmlTools.CreateXmlTextElement(doc, "tk_level", timekeeper.Level));
			fee.AppendChild(XmlTools.CreateXmlTextElement(doc, "fee_work_location", "NL"));
			fee.AppendChild(XmlTools.CreateXmlTextElement(doc, "charge_desc", StringTools.CutStringOnMaxLength(invoicedActivity.Description, 255)));
			fee.AppendChild(XmlTools.CreateXmlTextElement(doc, "task_code", GetTaskCodeFromActivity(invoicedActivity)));
			fee.AppendChild(XmlTools.CreateXmlTextElement(doc, "task_activity", "A111"));
			fee.AppendChild(XmlTools.CreateXmlTextElement(doc, "charge_type", "U"));
			// Duration is divided by 60 to give hours: 90 minutes give units 1.50.
			fee.AppendChild(XmlTools.CreateXmlTextElement(doc, "units", ToLedesUnits(invoicedActivity.Duration / 60m)));
			fee.AppendChild(XmlTools.CreateXmlTextElement(doc, "rate", ToLedesMoney(invoicedActivity.HourFee)));
			// The base is hourly rate times hours and the discount is the gap to the invoiced
			// Amount: a rate of 200 for 90 minutes gives 300, an Amount of 270 gives a discount of
			// 30.0000, and an Amount above the base gives a negative discount.
			var baseFee = invoicedActivity.HourFee * invoicedActivity.Duration / 60m;
			fee.AppendChild(XmlTools.CreateXmlTextElement(doc, "base_amount", ToLedesMoney(baseFee)));
			fee.AppendChild(XmlTools.CreateXmlTextElement(doc, "item_disc_cred_amount", ToLedesMoney(baseFee - invoicedActivity.Amount)));
			fee.AppendChild(XmlTools.CreateXmlTextElement(doc, "total_amount", ToLedesMoney(invoicedActivity.Amount)));
			fee.AppendChild(CreateFileItemNbrElement(doc));
			// The nested tax item ties this fee to the root tax element carrying the same tx_id.
			fee.AppendChild(CreateTaxItemFeeElement(doc, invoicedActivity));

			return fee;
		}

		private XmlElement CreateTaxSummaryElement(XmlDocument doc, Guid caseId, decimal vatRate, out decimal taxOnFees, out decimal taxOnExpense)
		{
			var taxSummary = doc.CreateElement("tax_summary");
			taxSummary.AppendChild(XmlTools.CreateXmlTextElement(doc, "tx_id", GetTaxId(vatRate)));
			// Sums are drawn again from the whole invoice, filtered by both case and rate, so they
			// cover exactly this matter's items at this rate.
			decimal sumFees = _finalInvoice.InvoicedActivities.Where(activity => activity.CaseId == caseId && activity.VatPercentage == vatRate).Sum(activity => activity.Amount);
			taxSummary.AppendChild(XmlTools.CreateXmlTextElement(doc, "tax_total_detail_fees", ToLedesMoney(sumFees)));
			// The rate is a fraction, so 1000 at 0.21 gives tax 210; the product is not rounded
			// here, only formatted to four decimals when written.
			taxOnFees = sumFees * vatRate;
			taxSummary.AppendChild(XmlTools.CreateXmlTextElement(doc, "total_tax_on_fees", ToLedesMoney(taxOnFees)));
			decimal sumDisbursements = _finalInvoice.InvoicedDisbursements.Where(disbursement => disbursement.CaseId == caseId && disbursement.VatPercentage == vatRate).Sum(d => d.AmountInvoiced);
			taxSummary.AppendChild(XmlTools.CreateXmlTextElement(doc, "tax_total_detail_expense", ToLedesMoney(sumDisbursements)));
			taxOnExpense = sumDisbursements * vatRate;
			taxSummary.AppendChild(XmlTools.CreateXmlTextElement(doc, "total_tax_on_expense", ToLedesMoney(taxOnExpense)));
			taxSummary.AppendChild(CreateFileItemNbrElement(doc));

			return taxSummary;
		}

		private string GetTaskCodeFromActivity(IActivity activity)
		{
			// The first P or C followed by three digits anywhere in the description becomes the
			// task code, so "Draft P120 memo" gives P120; matching is case-sensitive, and without
			// a match the fixed code is used.
			Regex r1 = new Regex("[PC][0-9][0-9][0-9]");
			Match m1 = r1.Match(activity.Description);
			return m1.Success ? m1.Value : "P930";
		}

		private XmlElement CreateTaxItemFeeElement(XmlDocument doc, InvoicedActivity invoicedActivity)
		{
			var taxItemFee = doc.CreateElement("tax_item_fee");
			taxItemFee.AppendChild(XmlTools.CreateXmlTextElement(doc, "tx_id", GetTaxId(invoicedActivity.VatPercentage)));
			taxItemFee.AppendChild(CreateFileItemNbrElement(doc));
			return taxItemFee;
		}

		private XmlElement CreateTaxItemExpenseElement(XmlDocument doc, InvoicedDisbursement disbursement)
		{
			var taxItemExpense = doc.CreateElement("tax_item_expense");
			taxItemExpense.AppendChild(XmlTools.CreateXmlTextElement(doc, "tx_id", GetTaxId(disbursement.VatPercentage)));
			taxItemExpense.AppendChild(CreateFileItemNbrElement(doc));
			return taxItemExpense;
		}

		/// <summary>
		/// Each disbursement is written as one unit whose rate, base and total all equal
		/// AmountInvoiced, with a zero discount.
		/// </summary>
		private XmlElement CreateExpenceElement(XmlDocument doc, InvoicedDisbursement disbursement)
		{
			var expense = doc.CreateElement("expense");
			expense.AppendChild(XmlTools.CreateXmlTextElement(doc, "charge_date", disbursement.Date.ToString("yyyy-MM-dd")));
			expense.AppendChild(XmlTools.CreateXmlTextElement(doc, "work_location", "NL"));
			expense.AppendChild(XmlTools.CreateXmlTextElement(doc, "charge_desc", StringTools.CutStringOnMaxLength(disbursement.Description, 255)));
			expense.AppendChild(XmlTools.CreateXmlTextElement(doc, "expense_code", GetExpenseCodeFromDisbursement(disbursement)));
			expense.AppendChild(XmlTools.CreateXmlTextElement(doc, "charge_type", "U"));
			expense.AppendChild(XmlTools.CreateXmlTextElement(doc, "units", ToLedesUnits(1.0m)));
			expense.AppendChild(XmlTools.CreateXmlTextElement(doc, "rate", ToLedesMoney(disbursement.AmountInvoiced)));
			expense.AppendChild(XmlTools.CreateXmlTextElement(doc, "base_amount", ToLedesMoney(disbursement.AmountInvoiced)));
			expense.AppendChild(XmlTools.CreateXmlTextElement(doc, "item_disc_cred_amount", ToLedesMoney(0.0m)));
			expense.AppendChild(XmlTools.CreateXmlTextElement(doc, "total_amount", ToLedesMoney(disbursement.AmountInvoiced)));
			expense.AppendChild(CreateFileItemNbrElement(doc));
			expense.AppendChild(CreateTaxItemExpenseElement(doc, disbursement));

			return expense;
		}

		private string GetExpenseCodeFromDisbursement(IDisbursement disbursement)
		{
			// Same rule as task codes: the first uppercase E plus three digits in the description,
			// or the fixed fallback code.
			Regex r1 = new Regex("[E][0-9][0-9][0-9]");
			Match m1 = r1.Match(disbursement.Description);
			return m1.Success ? m1.Value : "E124";
		}

		private void AppendTaxElements(XmlDocument doc, XmlElement ledesXml)
		{
			List<decimal> vatUsed = new List<decimal>();
			// Rates here come from the accounting lines the invoice builds, not from the
			// activities and disbursements the matters use, so a rate present in only one of those
			// sources appears in only one place.
			List<AccountingLine> accountingLines = _finalInvoice.CreateAccountingLines(true, false, AnonimizeData);
			foreach (AccountingLine accountingLine in accountingLines)
			{
				// Only the first accounting line with each rate produces a tax element, so each
				// rate appears once at root level.
				if (!vatUsed.Contains(accountingLine.VatPercentage))
				{
					vatUsed.Add(accountingLine.VatPercentage);

					var taxNode = doc.CreateElement("tax");
					taxNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "tx_id", GetTaxId(accountingLine.VatPercentage)));
					taxNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "tax_id_number", StringTools.StripAllNonAlphanumericChars(_finalInvoice.Sender.VatNumber)));
					string vatType;
					// A no-VAT invoice inside the EU is labeled reverse charge whatever its rate;
					// otherwise the label follows the exact rate and any unlisted rate gets
					// Unknown. Decimal equality compares values, so 0.210 matches 0.21.
					if (_finalInvoice.NoVat && !_finalInvoice.OutsideEU)
					{
						vatType = "VAT - Reverse Charge-21";
					}
					else if (accountingLine.VatPercentage == 0.21m)
					{
						vatType = "VAT - Standard-21";
					}
					else if (accountingLine.VatPercentage == 0.19m)
					{
						vatType = "VAT - Standard-19";
					}
					else if (accountingLine.VatPercentage == 0.06m)
					{
						vatType = "VAT - Standard-6";
					}
					else if (accountingLine.VatPercentage == 0.0m)
					{
						vatType = "Non VAT Relevant";
					}
					else
					{
						vatType = "Unknown";
					}
					taxNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "tax_type", vatType));
					// The rate is written as a fraction with four decimals: 0.21 gives 0.2100.
					taxNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "tax_rate_percent", ToLedesPercent4(accountingLine.VatPercentage)));
					taxNode.AppendChild(XmlTools.CreateXmlTextElement(doc, "taxing_jurisdiction", "NL"));
					taxNode.AppendChild(CreateFileItemNbrElement(doc));

					ledesXml.AppendChild(taxNode);
				}
			}
		}

		private string GetTaxId(decimal vat)
		{
			// Scales the fraction to ten-thousandths and truncates: 0.21 gives 2100, 0.06 gives
			// 600 and 0 gives 0; the same string links tax, tax_summary and tax item elements.
			return ((int)(vat * 10000.0m)).ToString(CultureInfo.InvariantCulture);
		}

		private XmlElement CreateFileItemNbrElement(XmlDocument doc)
		{
			// Incremented before use, so the first number written is 1 and no two elements share a
			// number within one export.
			_fileCounter++;
			return XmlTools.CreateXmlTextElement(doc, "file_item_nbr", _fileCounter.ToString(CultureInfo.InvariantCulture));
		}

		private string ToLedesPercent4(decimal d)
		{
			// Always four decimals with a period separator regardless of machine culture: 0.5
			// gives 0.5000.
			return d.ToString("#0.0000", CultureInfo.InvariantCulture);
		}

		private string ToLedesPercent2(decimal d)
		{
			// Two decimals: the shared-percentage value 1.0 is written 1.00.
			return d.ToString("#0.00", CultureInfo.InvariantCulture);
		}

		private string ToLedesUnits(decimal d)
		{
			return d.ToString("#0.00", CultureInfo.InvariantCulture);
		}

		private string ToLedesMoney(decimal d)
		{
			// Four decimals with a period separator regardless of machine culture; 12.5 gives
			// 12.5000 and longer fractions are rounded.
			return d.ToString("#0.0000", CultureInfo.InvariantCulture);
		}

		private DateTime GetInvoiceStartDate()
		{
			// Snaps the period start to the first day of its month; if DateTools.ValidDate rejects
			// that, the earliest disbursement date is used, and with no disbursements the snapped
			// date is returned anyway.
			var startDate = new DateTime(_finalInvoice.PeriodStart.Date.Year, _finalInvoice.PeriodStart.Date.Month, 1);
			if (!DateTools.ValidDate(startDate))
			{
				// Use first disbursement date as invoice start date, because no invoice periodstart date available.
				if (_finalInvoice.InvoicedDisbursements.Count > 0)
				{
					startDate = _finalInvoice.InvoicedDisbursements.OrderBy(disbursement => disbursement.Date).First().Date;
				}
			}
			return startDate;
		}

		private DateTime GetInvoiceEndDate()
		{
			DateTime temp = new DateTime(_finalInvoice.PeriodEnd.Year, _finalInvoice.PeriodEnd.Month, 1);
			// The first of the period end's month plus one month minus one day is that month's
			// last day: an end on the 10th of February gives the 28th, or the 29th in a leap year.
			var endDate = temp.AddMonths(1).AddDays(-1);
			// When the computed end is rejected, the latest disbursement date is used; with no
			// disbursements the computed date is returned unchanged.
			if (!DateTools.ValidDate(endDate))
			{
				// Use last disbursement date as invoice end date, because no invoice periodend date available.
				if (_finalInvoice.InvoicedDisbursements.Count > 0)
				{
					endDate = _finalInvoice.InvoicedDisbursements.OrderBy(disbursement => disbursement.Date).Last().Date;
				}
			}
			return endDate;
		}

		/// <summary>
		/// Fixed timekeeper identity for one employee; the constructor sets all four values and
		/// nothing changes them afterwards.
		/// </summary>
		private class LedesTimekeeper
		{
			private string _id;
			private string _lastName;
			private string _firstName;
			private string _level;

			public string Id
			{
				get { return _id; }
			}

			public string LastName
			{
				get { return _lastName; }
			}

			public string FirstName
			{
				get { return _firstName; }
			}

			public string Level
			{
				get { return _level; }
			}

			public LedesTimekeeper(Employee employee)
			{
				// The employee's full name is checked against two fixed surnames by case-sensitive
				// substring, the first match winning; any other employee, or null, gets
				// placeholder values with id 0 and level NBOTHR.
				if (employee != null && employee.FullName.Contains("Smit"))
				{
					_id = "mr. P. Smit";
					_firstName = "Pieter";
					_lastName = "Smit";
					_level = "Partner";
				}
				else if (employee != null && employee.FullName.Contains("Visser"))
				{
					_id = "mr. K.L. van den Visser";
					_firstName = "Karin";
					_lastName = "van den Visser";
					_level = "Partner";
				}
				else
				{
					_id = "0";
					_firstName = "NA";
					_lastName = "NA";
					_level = "NBOTHR";
				}
			}
		}
	}
}
