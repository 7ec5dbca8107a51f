/*
 * Writes the selected invoices as a semicolon-separated windows-1252 file with fourteen Spanish
 * headers and one row per accounting line that is not in a VAT book. All rows of one invoice share
 * a transaction number. Debit rows carry the debtor code, invoice number and due date, while
 * credit rows carry the account and VAT code. Credit amounts are negated and every amount uses a
 * decimal comma.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.Export.Invoices
{
    public class ExportInvoicesToReviso : ExportInvoicesToAccountingSystem
    {
        #region Constructors

        public ExportInvoicesToReviso() : base()
        {
            UsesVatCodes = true;

            // No code is set for Other, and the old high rate maps to an empty string.
            DefaultVatCodes = new DefaultVatCodes()
            {
                Zero = "S-EXM",
                Low = "S-RED",
                OldHigh_2001JAN_2012SEP = "",
                High = "S-STD",
                ShiftedInsideEU = "S-EUS",
                NoVatOutsideEU = "S-ABR"
            };
        }

        #endregion

        #region ExportToAccountingSystem Impelementation
        public override void CreateExportFile()
        {
            CSVExporter exporter = new CSVExporter(_fileName);
            exporter.Delimiter = ";";
            exporter.ShowColumnNames = true;
            exporter.RemoveDelimitersFromValue = true;
            exporter.CharacterEncoding = Encoding.GetEncoding(1252); // Reviso's default windows-1252 encoding.

            SetExporterFields(exporter);
            CreateLines(exporter);

            exporter.SaveCSVFile();
        }

        protected void SetExporterFields(CSVExporter csvExporter)
        {
            csvExporter.AddCSVField("Referencia");
            csvExporter.AddCSVField("Fecha*");
            csvExporter.AddCSVField("Nº Cliente*");
            csvExporter.AddCSVField("Nº factura*");
            csvExporter.AddCSVField("Nº Cuenta*");
            csvExporter.AddCSVField("IVA");
            csvExporter.AddCSVField("Departamento");
            csvExporter.AddCSVField("Texto");
            csvExporter.AddCSVField("Importe*");
            csvExporter.AddCSVField("Moneda");
            csvExporter.AddCSVField("Importe (moneda base)");
            csvExporter.AddCSVField("Fecha vencimiento");
            csvExporter.AddCSVField("% retención");
            csvExporter.AddCSVField("Base imponible");
        }

        protected void CreateLines(CSVExporter csvExporter)
        {
            // The counter is increased only after an invoice with lines: invoices A, B without
            // lines, and C get 1, –, 2. An invoice whose lines are all VAT-book lines still uses
            // up a number without writing rows.
            int transactionNumber = 1; // Increment for each invoice instead of each line.

            foreach (var invoice in GetInvoiceList())
            {
                var lines = invoice.CreateAccountingLines(false, true, AnonimizeData);

                if (lines.Count == 0)
                    continue;

                foreach (var line in lines)
                {
                    if (AccountingBookTools.IsVatBook(line.Book))
                        continue;

                    csvExporter.AddCSVLine(CreateCsvLine(transactionNumber, invoice, line));
                }

                ++transactionNumber;
            }
        }

        private List<string> CreateCsvLine(int transactionNumber, FinalInvoice invoice, AccountingLine line)
        {
            var lineValues = new List<string>();

            // Fourteen values in header order; blank entries keep the position of columns that are
            // not filled.
            lineValues.Add(transactionNumber.ToString());
            lineValues.Add(FormatDate(invoice.Date));
            // Debit rows fill client, invoice number and due date, and credit rows fill account
            // and VAT code, so each row has only one side filled.
            lineValues.Add(line.IsDebet ? GetDebtorCode(invoice) : string.Empty);
            lineValues.Add(line.IsDebet ? invoice.Number : string.Empty);
            lineValues.Add(line.IsDebet ? string.Empty : line.BookNumber.ToString());
            lineValues.Add(line.IsDebet ? string.Empty : GetVatCode(invoice, line));
            lineValues.Add(string.Empty);
            lineValues.Add(line.Description);
            decimal amount = line.TotalAmount;
            // A credit line of 100 is written as -100,00; a debit line of 100 as 100,00.
            if (!line.IsDebet)
                amount = decimal.Negate(amount);
            lineValues.Add(FormatAmount(amount));
            lineValues.Add(string.Empty);
            lineValues.Add(string.Empty);
            // The due date is the invoice date plus PayWithinDays, filled on debit rows only.
            lineValues.Add(line.IsDebet ? FormatDate(invoice.Date.AddDays(invoice.PayWithinDays)) : string.Empty);
            lineValues.Add(string.Empty);
            lineValues.Add(string.Empty);

            return lineValues;
        }
        #endregion

        #region Private Methods
        private string FormatAmount(decimal amount)
        {
            amount = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
            // 12.345 is rounded half away from zero to 12.35 and written as 12,35; the format has
            // no group separators, so only the decimal point is replaced.
            return amount.ToString("#############0.00").Replace('.', ',');   // Reviso uses a comma as decimal separator.
        }

        private string FormatDate(DateTime date)
        {
            // Day-month-year with dashes, independent of the current culture.
            return date.ToString("dd-MM-yyyy");
        }
        #endregion
    }
}
