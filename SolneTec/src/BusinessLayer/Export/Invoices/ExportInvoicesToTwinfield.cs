/*
 * Builds a transactions XML document in memory instead of a file: PrepareXmlDocument is the entry
 * point, and CreateExportFile throws. Each final invoice becomes one transaction with a header,
 * one total debit line for the debtor, then one detail line per accounting line. The session given
 * to the constructor supplies the office code for every header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;
using SolneTec.Modules.Twinfield;

namespace SolneTec.BusinessLayer.Export.Invoices
{
    public class ExportInvoicesToTwinfield : ExportInvoicesToAccountingSystem
	{
        /// <summary>
        /// Set once in the constructor; its CompanyCode becomes the office of every transaction.
        /// </summary>
        Session session;

        public ExportInvoicesToTwinfield(Session session)
		{
			UsesVatCodes = true;

			// Zero is an empty code, and Other and OldHigh_2001JAN_2012SEP are left unset, so they
			// are empty too.
			DefaultVatCodes = new DefaultVatCodes
			{
				Zero = "",
				Low = "VL",
				High = "VH",
				ShiftedInsideEU = "ICP",
				NoVatOutsideEU = "EXP-BUI-EU",
			};
			
			DefaultJournalCode = "VRK";

            this.session = session;
		}

		public XmlDocument PrepareXmlDocument(IEnumerable<FinalInvoice> finalInvoices)
		{
			XmlDocument doc = CreateEmptyXmlDocumentWithDeclaration();
			XmlElement transactions = CreateRootElement(doc);

			foreach (FinalInvoice finalInvoice in finalInvoices)
			{
				XmlElement transactionElement = CreateTransaction(doc, finalInvoice);
				transactions.AppendChild(transactionElement);
			}

			doc.AppendChild(transactions);

			return doc;
		}

		private XmlDocument CreateEmptyXmlDocumentWithDeclaration()
		{
			XmlDocument doc = new XmlDocument();
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
			nsmgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");

			return doc;
		}

		static XmlElement CreateRootElement(XmlDocument doc)
		{
			// Declares the xsi namespace as a plain xmlns:xsi attribute on the transactions root.
			XmlAttribute xsiNSDef = doc.CreateAttribute("xmlns:xsi");
			xsiNSDef.Value = "http://www.w3.org/2001/XMLSchema-instance";
			
			XmlElement transactions = doc.CreateElement("transactions");
			transactions.SetAttributeNode(xsiNSDef);

			return transactions;
		}

		private XmlElement CreateTransaction(XmlDocument doc, FinalInvoice invoice)
		{
			XmlAttribute destinyAttribute = doc.CreateAttribute("destiny");
			destinyAttribute.Value = "final";

			XmlElement transactionElement = doc.CreateElement("transaction");
			transactionElement.SetAttributeNode(destinyAttribute);
			
			transactionElement.AppendChild(CreateHeaderElement(invoice, doc));

			XmlElement detailLinesElement = doc.CreateElement("lines");

			// The lines are created once and shared by the total line and the detail lines, so
			// both use the same amounts.
			var invoiceLines = invoice.CreateAccountingLines(false, false, AnonimizeData);

			// The total line comes before the detail lines. It is still written when the invoice
			// has no accounting lines, with value 0.00.
			detailLinesElement.AppendChild(CreateTotalLine(doc, invoice, invoiceLines));
			foreach (var line in invoiceLines)
			{
				detailLinesElement.AppendChild(CreateDetailLine(doc, line, invoice));
			}

			transactionElement.AppendChild(detailLinesElement);

			return transactionElement;
		}

		private XmlElement CreateHeaderElement(FinalInvoice invoice, XmlDocument doc)
		{
			XmlElement header = doc.CreateElement("header");

			header.AppendTextChild("office", session.CompanyCode);
			header.AppendTextChild("code", GetJournalCode(invoice));
			header.AppendTextChild("currency", _currency.Iso4217);
			header.AppendTextChild("date", FormatDate(invoice.Date));
			// The due date is the invoice date plus PayWithinDays days.
			header.AppendTextChild("duedate", FormatDate(invoice.Date.AddDays(invoice.PayWithinDays)));
			header.AppendTextChild("invoicenumber", StringTools.CutStringOnMaxLength(invoice.Number, 40));

			return header;
		}

		private XmlElement CreateTotalLine(XmlDocument doc, FinalInvoice invoice, List<AccountingLine> lines)
		{
			XmlElement totalLine = doc.CreateElement("line");
			XmlAttribute lineTypeAttribute = doc.CreateAttribute("type");
			lineTypeAttribute.Value = "total";
			totalLine.SetAttributeNode(lineTypeAttribute);

            totalLine.AppendTextChild("dim1", AccountingBookTools.Instance.GetBookNumberAsInteger(AccountingBook.Debtors, invoice.EmployeeId, invoice.CompanyId).ToString());
			totalLine.AppendTextChild("dim2", GetDebtorCode(invoice));
			
			totalLine.AppendTextChild("debitcredit", "debit");

			// Each amount and VAT amount is rounded to cents before summing, so the total matches
			// the rounded values on the detail lines. For example, 10.004 + 2.104 and 5.004 +
			// 1.054 give 12.10 + 6.05 = 18.15, where rounding the raw sum 18.166 would give 18.17.
			decimal value = lines.Sum(l => Math.Round(l.Amount, 2, MidpointRounding.AwayFromZero) + Math.Round(l.VatAmount, 2, MidpointRounding.AwayFromZero));
			totalLine.AppendTextChild("value", FormatAmount(value));

			decimal vatAmount = lines.Sum(l => Math.Round(l.VatAmount, 2, MidpointRounding.AwayFromZero));
			totalLine.AppendTextChild("vattotal", FormatAmount(vatAmount));

			return totalLine;
		}

		private XmlElement CreateDetailLine(XmlDocument doc, AccountingLine line, FinalInvoice invoice)
		{
			// Holds the cost center book number for the invoice's employee and company; dim2 is
			// left out when it is empty.
			string casenumbers = AccountingBookTools.Instance.GetBookNumberAsString(AccountingBook.CostCenter, invoice.EmployeeId, invoice.CompanyId);

			XmlElement detailLine = doc.CreateElement("line");
			
			XmlAttribute attribute = doc.CreateAttribute("type");
			attribute.Value = "detail";
			detailLine.SetAttributeNode(attribute);

			detailLine.AppendTextChild("dim1", line.BookNumber.ToString());
			detailLine.AppendTextChildIfNotEmpty("dim2", casenumbers);
			detailLine.AppendTextChild("debitcredit", line.IsDebet ? "debit" : "credit");
			detailLine.AppendTextChild("value", FormatAmount(line.Amount));
			detailLine.AppendTextChild("description", StringTools.CutStringOnMaxLength(line.Description, 40));
			string vatCode = GetVatCode(invoice, line);
			// vatcode and vatvalue are written only when a non-blank VAT code exists, so lines
			// without one carry neither.
			if (!string.IsNullOrWhiteSpace(vatCode))
			{
				detailLine.AppendTextChildIfNotEmpty("vatcode", vatCode);
				detailLine.AppendTextChild("vatvalue", FormatAmount(line.VatAmount));
			}

			// Invoices without VAT to a client inside the EU get services performance fields.
			// These are the client's country code, its VAT number reduced to letters and digits,
			// and the invoice date.
			if (invoice.NoVat && !invoice.OutsideEU)
			{
				detailLine.AppendTextChild("performancetype", "services");
				detailLine.AppendTextChild("performancecountry", invoice.Client.CountryClass.Code);
				detailLine.AppendTextChild("performancevatnumber", StringTools.StripAllNonAlphanumericChars(invoice.Client.VatNumber));
				detailLine.AppendTextChild("performancedate", FormatDate(invoice.Date));
			}

			return detailLine;
		}

		private static string FormatAmount(decimal amount)
		{
			// Rounds half away from zero and forces a dot, so 2.345 becomes 2.35.
			return Math.Round(amount, 2, MidpointRounding.AwayFromZero).ToString("0.00").Replace(",", ".");
		}

		private static string FormatDate(DateTime date)
		{
			return date.ToString("yyyyMMdd");
		}

		public override void CreateExportFile()
		{
			// gebruik niet, want voor mass commit moet een XML document aangeboden worden
			throw new NotSupportedException();
		}
	}
}
