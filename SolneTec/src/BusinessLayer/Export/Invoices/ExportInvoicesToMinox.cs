/*
 * Writes the invoices as a semicolon-separated CSV file with a header row and one row per
 * accounting line, VAT lines included. The direction of each amount is shown by placing it in
 * either the Debet or the Credit column. CreateLines keeps a transaction number that groups all
 * rows of one invoice, and carries the debtors-book number of the current invoice into the first
 * column of each row.
 */
using System;
using System.Collections.Generic;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.Export.Invoices
{
    public class ExportInvoicesToMinox : ExportInvoicesToAccountingSystem
    {
        #region Public Methods
        public override void CreateExportFile()
        {
            CSVExporter csvExporter = new(_fileName)
            {
                Delimiter = ";",
                ShowColumnNames = true,
            };
            SetExporterFields(csvExporter);
            CreateLines(csvExporter);
            csvExporter.SaveCSVFile();
        }
        #endregion

        protected const string DEFAULT_ZERO = "0";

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
            // Starts at 1 and only advances after an invoice that produced lines, so the numbers
            // stay consecutive.
            int transactionNumber = 1;
            var invoices = GetInvoiceList();
            foreach (FinalInvoice invoice in invoices)
            {
                var accountingLines = invoice.CreateAccountingLines(false, true, AnonimizeData);
                if (accountingLines.Count == 0) continue;
                // Reset for each invoice and set when a debtors-book line is met; rows written
                // before that line carry 0 in the first column.
                int debtorsBook = 0;
                foreach (AccountingLine accountingLine in accountingLines)
                {
                    if (accountingLine.Book.ConfigurationKey == AccountingBook.Debtors.ConfigurationKey) debtorsBook = accountingLine.BookNumber;
                    csvExporter.AddCSVLine(CreateCsvLine(transactionNumber, debtorsBook, invoice, accountingLine));
                }
                transactionNumber++;
            }
        }

        private List<string> CreateCsvLine(int transactionNumber, int debtorsBook, FinalInvoice invoice, AccountingLine line)
        {
            List<string> csvLine = new();
            csvLine.Add(debtorsBook.ToString()); //"Dagboek"
            csvLine.Add(transactionNumber.ToString());    //"Boekingcode"
            csvLine.Add(DateTools.ToShortDate(invoice.Date, Norlania.Library.DataTypes.Language.Dutch));  //"Datum"
            csvLine.Add(line.BookNumber.ToString());  //"Grootboeknummer"
            // The amount keeps its sign; the opposite column gets "0".
            if (line.IsDebet)
            {
                csvLine.Add(FormatAmount(line.Amount));    //"Debet"
                csvLine.Add(DEFAULT_ZERO); //"Credit"
            }
            else
            {
                csvLine.Add(DEFAULT_ZERO); //"Debet"
                csvLine.Add(FormatAmount(line.Amount));    //"Credit"
            }
            csvLine.Add(line.Description); //Description
            // The debtor code is reduced to its digits before it is padded with '0'.
            string debtorCode = StringTools.PadLeft(Norlania.Library.DataTypes.StringTools.StripAllNonDigits(GetDebtorCode(invoice)), 4, 5, '0');
            csvLine.Add(debtorCode);   //"Relatiecode"
            // Digits only, so "F-2024/0012" becomes "20240012".
            csvLine.Add(Norlania.Library.DataTypes.StringTools.StripAllNonDigits(invoice.Number));
            return csvLine;
        }

        /// <summary>
        /// Rounds half away from zero and forces a decimal comma, so 1234.5 gives "1234,50".
        /// </summary>
        private string FormatAmount(decimal amount)
        {
            amount = decimal.Round(amount, 2, MidpointRounding.AwayFromZero);
            return amount.ToString("#############0.00").Replace('.', ',');
        }
    }

}
