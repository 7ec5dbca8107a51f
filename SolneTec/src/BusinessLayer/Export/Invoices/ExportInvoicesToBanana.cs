/*
 * Writes the selected invoices as a tab-separated UTF-8 file with eight columns and one row per
 * accounting line that is not in a VAT book. CreateExportFile builds the exporter, adds the
 * headers, and then maps each invoice from GetInvoiceList to rows. Each row goes through a CsvLine
 * whose ToList order must match the header order. Debit lines fill the debit account with the book
 * number joined to the debtor code, while credit lines fill the credit account and the VAT code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.BusinessLayer.Export;
using SolneTec.BusinessLayer.Entities;
using Norlania.Library.DataTypes;
using System.Text;

namespace SolneTec.BusinessLayer.Export.Invoices
{
    public class ExportInvoicesToBanana : ExportInvoicesToAccountingSystem
    {
        #region Constructors

        public ExportInvoicesToBanana() : base()
        {
            UsesVatCodes = true;

            DefaultVatCodes = new DefaultVatCodes()
            {
                Zero  = "V0",
                Low   = "V9",
                OldHigh_2001JAN_2012SEP = "V19",
                High  = "V21",
                ShiftedInsideEU = "VEU",
                NoVatOutsideEU = "VX",
                Other = "VOT"
            };
        }

        #endregion

        #region ExportToAccountingSystem Implementation
        public override void CreateExportFile()
        {
            // CheckColumnCount keeps its default true, so every row must have exactly the eight
            // header values that CsvLine.ToList produces.
            CSVExporter CSVExporter = CreateCsvExporter();
            AddColumnHeaders(CSVExporter);
            AddDataLines(CSVExporter);

            CSVExporter.SaveCSVFile();
        }
        #endregion

        #region Private Methods
        private CSVExporter CreateCsvExporter()
        {
            // A tab delimiter with RemoveDelimitersFromValue turns tabs inside values into spaces;
            // with wrapping off, values are therefore written unquoted.
            return new CSVExporter(_fileName)
            {
                Delimiter = "\t",
                ShowColumnNames = true,
                RemoveDelimitersFromValue = true,
                CharacterEncoding = System.Text.Encoding.UTF8
            };
        }

        /// <summary>
        /// Add extra header fields (such as Referentie) here when needed.
        /// </summary>
        protected void AddColumnHeaders(CSVExporter csvExporter)
        {
            // The order here must stay in step with CsvLine.ToList, which is matched by position
            // only.
            csvExporter.AddCSVField("Date");
            csvExporter.AddCSVField("DateDocument");
            csvExporter.AddCSVField("DocInvoice");  // Invoice Number
            csvExporter.AddCSVField("Description");
            csvExporter.AddCSVField("AccountDebit");     // Client Account Number
            csvExporter.AddCSVField("AccountCredit");
            csvExporter.AddCSVField("Amount");
            csvExporter.AddCSVField("VatCode");
        }

        private void AddDataLines(CSVExporter csvExporter)
        {
            foreach (FinalInvoice invoice in GetInvoiceList())
            {
                AddInvoice(invoice, csvExporter);
            }
        }

        private void AddInvoice(FinalInvoice invoice, CSVExporter csvExporter)
        {
            var lines = invoice.CreateAccountingLines(false, true, AnonimizeData);

            // Invoices without accounting lines add no rows.
            if (lines.Count == 0)
                return;

            foreach (var line in lines)
            {
                AddInvoiceLine(csvExporter, invoice, line);
            }
        }

        void AddInvoiceLine(CSVExporter csvExporter, FinalInvoice invoice, AccountingLine line)
        {
            // VAT-book lines get no row of their own; VAT shows only as the code on credit rows.
            if(AccountingBookTools.IsVatBook(line.Book))
                return;

            var csvLine = new CsvLine()
            {
                InvoiceDate = invoice.Date,
                InvoiceNumber = invoice.Number,
                Amount = line.TotalAmount,
                Description = line.Description, // Value can't contain a tab, in which case it will be removed automatically. (Can contain accents)
            };

            // Joined with a dot by StringTools.JoinSkipEmpty, so book 1300 with debtor code D42
            // gives 1300.D42.
            if (line.IsDebet)
                csvLine.AccountDebit = StringTools.JoinSkipEmpty(".", line.BookNumber.ToString(), GetDebtorCode(invoice));
            else
            {
                // AccountDebit stays null on credit rows and is written as an empty field.
                csvLine.AccountCredit = line.BookNumber.ToString();
                csvLine.VatCode = GetVatCode(invoice, line);
            }

            // Unset string fields are null and become empty fields in SaveCSVFile.
            csvExporter.AddCSVLine(csvLine.ToList());
        }

        private class CsvLine
        {
            public DateTime InvoiceDate;
            public string InvoiceNumber;
            public string Description;
            public string AccountDebit;
            public string AccountCredit;
            public decimal Amount;
            public string VatCode;
            
            /// <summary>
            /// The invoice date fills both the Date and the DateDocument columns.
            /// </summary>
            public List<string> ToList()
            {
                var lineValues = new List<string>();
                lineValues.Add(FormatDate(InvoiceDate));
                lineValues.Add(FormatDate(InvoiceDate));
                lineValues.Add(InvoiceNumber);
                lineValues.Add(Description);
                lineValues.Add(AccountDebit);
                lineValues.Add(AccountCredit);
                lineValues.Add(FormatAmount(Amount));
                lineValues.Add(VatCode);

                return lineValues;
            }

            string FormatAmount(decimal amount)
            {
                // Rounds half away from zero without group separators, then turns a culture
                // decimal comma into a dot; 12.345 becomes 12.35 and −3.5 becomes −3.50.
                return decimal.Round(amount, 2, MidpointRounding.AwayFromZero).ToString("#############0.00").Replace(',', '.');   // The export file doesn't appear to support grouping seperators
            }

            string FormatDate(DateTime date)
            {
                // ISO order, year-month-day, independent of the current culture.
                return date.ToString("yyyy-MM-dd");
            }
        }
        #endregion
    }
}
