/*
 * Exports final invoices to an Excel workbook: a header row of 13 column titles, then one row per
 * accounting line. The constructor switches on VAT codes and supplies the code for each VAT
 * category.
 */
using System;
using System.Collections.Generic;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Export.XLSXExport;


namespace SolneTec.BusinessLayer.Export.Invoices
{
	// versie juni '14 : Import Mappen van het formaat .xls (BIFF 8)   Opslaan als "Excel97-2003Werkboek" strip file om Lege kolommen te verwijderen

	public class ExportInvoicesToEBoekhoudenXls : ExportInvoicesToAccountingSystem
	{
        /// <summary>
        /// Read once per instance from configuration, with 45 as the default, and written to every
        /// row as the payment term.
        /// </summary>
        readonly int _reminderInvoiceDays = Configuration.Instance.GetSettingAsInteger("ReminderInvoiceDays", 45);

		public ExportInvoicesToEBoekhoudenXls()
		{
			UsesVatCodes = true;

			// Other is not set here, so it stays an empty string.
			DefaultVatCodes = new DefaultVatCodes
			{
				Zero = "GEEN",
				Low = "9%", // versie 4 is 6%
				OldHigh_2001JAN_2012SEP = "19%",
				High = "21%",
				ShiftedInsideEU = "BI_EU_VERK_D", // BI_EU = ook toegestaan
				NoVatOutsideEU = "BU_EU_VERK"
			};
		}

		public override void CreateExportFile()
		{
			ExcelWorkbook document = new ExcelWorkbook();
			
			SetExporterFields(document);
		    CreateLines(document);

		    // _fileName is passed by reference, so Save may change it.
		    document.Save(ref _fileName, true);
		}

		protected void SetExporterFields(ExcelWorkbook document)
		{
			document.WriteCell(0, 0, "Datum");
			document.WriteCell(0, 1, "Soort");
			document.WriteCell(0, 2, "Rekening");
			document.WriteCell(0, 3, "Omschrijving");
			document.WriteCell(0, 4, "Boekstuk");
			document.WriteCell(0, 5, "Bedrag excl");
			document.WriteCell(0, 6, "BTW-code");
			document.WriteCell(0, 7, "BTW-bedrag");
			document.WriteCell(0, 8, "Bedrag incl");
			document.WriteCell(0, 9, "Tegenrekening");
			document.WriteCell(0, 10, "Relatie");
			document.WriteCell(0, 11, "Factuurnummer");
			document.WriteCell(0, 12, "Betalingstermijn");
		}

		protected void CreateLines(ExcelWorkbook document)
		{
			// Row 0 holds the column titles, so data starts at row 1. The counter runs across all
			// invoices so every accounting line gets its own row.
			int lineNumber = 1;

			foreach (FinalInvoice finalInvoice in GetInvoiceList())
			{
				List<AccountingLine> lines = finalInvoice.CreateAccountingLines(false, false, AnonimizeData);

				if (lines.Count != 0)
				{
					foreach (AccountingLine line in lines)
					{
						CreateLine(lineNumber, finalInvoice, line, document);
						lineNumber++;
					}
				}
			}
		}

		private void CreateLine(int lineNumber, FinalInvoice invoice, AccountingLine line, ExcelWorkbook document)
		{
			// The Concerning text is left out of the description when data must be anonimized.
			string erFzNr = AnonimizeData ? string.Empty : invoice.Concerning;
            
			document.WriteCell(lineNumber, 0, invoice.Date);
			document.WriteCell(lineNumber, 1, "Factuur verstuurd");
            // Column 2 gets the debtors book number for the invoice's employee and company. The
            // line's own book number goes to column 9.
            document.WriteCell(lineNumber, 2, AccountingBookTools.Instance.GetBookNumberAsInteger(AccountingBook.Debtors, invoice.EmployeeId,invoice.CompanyId));
			// Joins the case numbers and the Concerning text with a comma, skips empty values, and
			// cuts the result to 200 characters.
			document.WriteCell(lineNumber, 3, StringTools.CutStringOnMaxLength(StringTools.JoinSkipEmpty(", ", invoice.CaseNumbers, erFzNr), 200));
			document.WriteCell(lineNumber, 4, invoice.Number);
			document.WriteCell(lineNumber, 5, FormatAmount(line.Amount));
			document.WriteCell(lineNumber, 6, GetVatCode(invoice, line));
			document.WriteCell(lineNumber, 7, FormatAmount(line.VatAmount));
			document.WriteCell(lineNumber, 8, FormatAmount(line.TotalAmount));
			document.WriteCell(lineNumber, 9, line.BookNumber.ToString());
			document.WriteCell(lineNumber, 10, GetDebtorCode(invoice));
			document.WriteCell(lineNumber, 11, invoice.Number);
			document.WriteCell(lineNumber, 12, _reminderInvoiceDays);
		}

		/// <summary>
		/// Returns a rounded decimal rather than text, so the cell stores a number; 10.005 becomes
		/// 10.01.
		/// </summary>
		private decimal FormatAmount(decimal amount)
		{
			return decimal.Round(amount, 2, MidpointRounding.AwayFromZero);
		}
	}
}
