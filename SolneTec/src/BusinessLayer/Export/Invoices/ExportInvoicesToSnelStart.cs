/*
 * Exports final invoices to a semicolon-delimited CSV file in code page 1252 with a header row,
 * one row per accounting line. CreateExportFile sets up the exporter and then calls
 * SetExporterFields before CreateLines, so the column names are in place before rows are added.
 * CreateLines numbers each invoice's rows with a shared transaction number, and CreateCsvLine
 * places each amount in the Debet or Credit column by the line's side.
 */
using System.Collections.Generic;
using System.Text;

using Norlania.Library.DataTypes;

using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.Export.Invoices
{
    /// <summary>
	/// Export to the SnelStart accounting program
	/// </summary>
	public class ExportInvoicesToSnelStart : ExportInvoicesToAccountingSystem
    {
        /// <summary>
        /// Written into the unused amount column of each row, so every row has both Debet and
        /// Credit filled.
        /// </summary>
        protected const string DEFAULT_ZERO = "0";

		public override void CreateExportFile()
        {
            CSVExporter csvExporter = new CSVExporter(_fileName);
            csvExporter.CharacterEncoding = Encoding.GetEncoding(1252);
            csvExporter.Delimiter = ";";
            csvExporter.ShowColumnNames = true;
            csvExporter.RemoveDelimitersFromValue = true;
            SetExporterFields(csvExporter);
            CreateLines(csvExporter);
            csvExporter.SaveCSVFile();
        }

        protected void SetExporterFields(CSVExporter csvExporter)
        {
            csvExporter.AddCSVField("Dagboek");
            csvExporter.AddCSVField("Boekingcode");
            csvExporter.AddCSVField("Datum");
            csvExporter.AddCSVField("Grootboeknummer");
            csvExporter.AddCSVField("Debet");
            csvExporter.AddCSVField("Credit");
            csvExporter.AddCSVField("Omschrijving");
            csvExporter.AddCSVField("Relatiecode");
            csvExporter.AddCSVField("Factuurnummer");
        }

        protected void CreateLines(CSVExporter csvExporter)
        {
            // Incremented only after an invoice that produced lines, so skipped invoices leave no
            // gap: the first exported invoice is 1, the next 2.
            int transactionNumber = 1;
            foreach (FinalInvoice finalInvoice in GetInvoiceList())
            {
                List<AccountingLine> accountingLines = finalInvoice.CreateAccountingLines(false, true, AnonimizeData);
                if (accountingLines.Count == 0)
                {
                    continue;
                }

                // Reset per invoice and updated only on reaching the debtor line, so each row
                // carries the debtor book seen so far in that invoice, and 0 before it.
                int debtorsBook = 0;
                foreach (var line in accountingLines)
                {
                    if (line.Book.ConfigurationKey == AccountingBook.Debtors.ConfigurationKey)
                    {
                        debtorsBook = line.BookNumber;
                    }
                    csvExporter.AddCSVLine(CreateCsvLine(transactionNumber, debtorsBook, finalInvoice, line));
                }
                transactionNumber++;
            }
        }

        private List<string> CreateCsvLine(int transactionNumber, int debtorsBook, FinalInvoice invoice, AccountingLine line)
        {
            List<string> lineData = new List<string>();
            lineData.Add(debtorsBook.ToString()); // Dagboek is always debtorsbook
            lineData.Add(transactionNumber.ToString()); // Boekingscode
            lineData.Add(DateTools.ToShortDate(invoice.Date, Language.Dutch));
            lineData.Add(line.BookNumber.ToString());
            // Amounts keep their own sign; only the column changes. A credit of 100.00 gives Debet
            // "0" and Credit "100,00".
            if (line.IsDebet)
            {
                lineData.Add(FormatAmount(line.Amount));
                lineData.Add(DEFAULT_ZERO);
            }
            else
            {
                lineData.Add(DEFAULT_ZERO);
                lineData.Add(FormatAmount(line.Amount));
            }
            lineData.Add(line.Description);
            lineData.Add(GetDebtorCode(invoice));
            lineData.Add(invoice.Number);
            return lineData;
        }

        /// <summary>
        /// Takes the number and returns a string with 2 decimal places.
        /// Always uses a comma as decimal separator
        /// </summary>
        private string FormatAmount(decimal amount)
        {
            // The number of decimals is max 2 (we always round to 2 decimals)
            amount = decimal.Round(amount, 2, System.MidpointRounding.AwayFromZero);
            // Rounded to two decimals away from zero first, so 2.345 becomes "2,35". The replace
            // gives a comma separator whatever the current culture.
            var s = amount.ToString("#############0.00"); 
            // Make sure comma is the decimal separator
            return s.Replace('.', ',');
		}
    }
}
