using System;
using System.Collections.Generic;

using Norlania.Library.DataTypes;

using SolneTec.BusinessLayer.Entities;

using System.Text;

namespace SolneTec.BusinessLayer.Export.Invoices
{
    /// <summary>
	/// Export to the KING accounting program
	/// </summary>
	public class ExportInvoicesToKing : ExportInvoicesToAccountingSystem
    {
		public override void CreateExportFile()
        {
            CSVExporter csvExporter = new CSVExporter(_fileName);
            // csv bestand opgemaakt in Excel csv format en ASCII, zodat het zo ingelezen kan worden bij King.
            csvExporter.CharacterEncoding = Encoding.GetEncoding(1252);
            csvExporter.Delimiter = ",";
            csvExporter.ShowColumnNames = false;
            // The file begins with the fixed header line "Verkoop,,-1" and has no column-name row.
            csvExporter.FirstLine = "Verkoop,,-1";
            SetExporterFields(csvExporter);
            CreateLines(csvExporter);
            csvExporter.SaveCSVFile();
        }

        protected void SetExporterFields(CSVExporter csvExporter)
        {
			csvExporter.AddCSVField("1");
			csvExporter.AddCSVField("2");
			csvExporter.AddCSVField("3");
			csvExporter.AddCSVField("4");
			csvExporter.AddCSVField("5");
			csvExporter.AddCSVField("6");
			csvExporter.AddCSVField("7");
			csvExporter.AddCSVField("8");
			csvExporter.AddCSVField("9");
			csvExporter.AddCSVField("10");
            csvExporter.AddCSVField("11");
        }

        protected void CreateLines(CSVExporter csvExporter)
        {
            int lineIndex = 0;
            foreach (FinalInvoice finalInvoice in GetInvoiceList())
            {
                List<AccountingLine> accountingLines = finalInvoice.CreateAccountingLines(false, true, AnonimizeData);
                if (accountingLines.Count == 0)
                {
                    continue;
                }

                // The line number restarts at 0 for each invoice, so the second field reads
                // "<invoice digits>.<n>", for example "20230042.0".
                int lineNumber = 0;
                foreach(var line in accountingLines)
                {
                    csvExporter.AddCSVLine(CreateCsvLine(finalInvoice, lineNumber, line));
                    lineNumber++;
                    lineIndex++;
                }
            }

            // The trailer line holds the total number of accounting lines written across all
            // invoices, not the number of invoices.
            csvExporter.LastLine = lineIndex.ToString();
        }

        private List<string> CreateCsvLine(FinalInvoice invoice, int lineIndicator, AccountingLine line)
        {
            List<string> lineData = new List<string>();
            // Debit lines carry the debtor code in the account column, and credit lines carry the
            // ledger account number.
            lineData.Add(line.IsDebet ? GetKingDebtorCode(invoice) : line.BookNumber.ToString());
            // Quotes are added by hand around text fields, so a quote inside a description is not
            // escaped.
            lineData.Add("\"" + StringTools.StripAllNonDigits(invoice.Number) + "." + lineIndicator.ToString() + "\"");
            lineData.Add("\"" + line.Description + "\"");
            lineData.Add("\"" + invoice.Number + "\"");
            lineData.Add(string.Empty);
            lineData.Add(FormatAmount(line.Amount));
            lineData.Add(line.IsDebet ? "D" : "C");
            lineData.Add(string.Empty);
            lineData.Add(string.Empty);
            lineData.Add("0");
            // The date uses a two-digit year, so 5 March 2024 becomes "050324".
            lineData.Add(invoice.Date.ToString("ddMMyy"));
            return lineData;
        }

        /// <summary>
        /// Takes the number and returns a string with 2 decimal places.
        /// Always uses a point as decimal separator
        /// </summary>
        private string FormatAmount(decimal amount)
        {
            // The number of decimals is max 2 (we always round to 2 decimals)
            amount = decimal.Round(amount, 2, System.MidpointRounding.AwayFromZero);
            var s = amount.ToString("#############0.00");
            // Make sure period is the decimal separator
            return s.Replace(',', '.');
        }

        private string GetKingDebtorCode(FinalInvoice invoice)
        {
            return GetKingDebtorCode(GetDebtorCode(invoice));
        }

        /*
		 De debiteur wordt opgenomen in een 8 positie veld met daarin eerst de administratieve
		 code (12) en daarna de debiteurencode.

		 Codes van 8 posities worden ongewijzigd overgenomen.
		 Kortere codes worden met nullen aangevuld en krijgen 12 ervoor. Voorbeeld: code 970 wordt dan 12000970.
		*/
        internal static string GetKingDebtorCode(string debtorCode)
        {
            if(string.IsNullOrEmpty(debtorCode))
            {
                return string.Empty;
            }
            string codeWithoutSpaces = StringTools.StripAllNonDigits(debtorCode);
            if(string.IsNullOrEmpty(codeWithoutSpaces))
            {
                return string.Empty;
            }
            // Codes of up to 6 digits are padded to 6 and prefixed with "12", so "970" becomes
            // "12000970". Longer codes are kept as they are, including 7-digit ones, which then
            // stay 7 digits long.
            if (codeWithoutSpaces.Length <= 6)
            {
                codeWithoutSpaces = "12" + codeWithoutSpaces.PadLeft(6, '0');
            }
            return codeWithoutSpaces;
        }
    }
}
