/*
 * Writes the selected invoices as a semicolon-separated windows-1252 file with twenty-one Dutch
 * headers and one row per accounting line with a non-zero Amount. VAT-book lines are not filtered
 * out here. Every row repeats the invoice data: debtor, number, invoice and due dates, description
 * and reference. It then adds the line's account, cost center, amount including VAT in the Debet
 * or Credit column by sign, the VAT code and, for non-debit lines, the VAT amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.BusinessLayer.Export;
using SolneTec.BusinessLayer.Entities;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.Export.Invoices
{
    /// <summary>
    /// This class describes an export file generator to be used with the Visma e-Accounting program
    /// </summary>
    public class ExportInvoicesToVismaEAccounting : ExportInvoicesToAccountingSystem
    {
        #region constants
        protected const string DEFAULT_ZERO = "0";

        #endregion

        #region Constructors

        public ExportInvoicesToVismaEAccounting() : base()
        {
            UsesVatCodes = true;

            // Other and the old high rate share code 7.
            DefaultVatCodes = new DefaultVatCodes()
            {
                Zero = "9",
                Low = "2",
                OldHigh_2001JAN_2012SEP = "7",
                High = "1",
                ShiftedInsideEU = "M",
                NoVatOutsideEU = "E",
                Other = "7",
            };
        }

        #endregion

        public override void CreateExportFile()
        {
            CSVExporter exporter = new CSVExporter(_fileName);
            exporter.Delimiter = ";";
            exporter.ShowColumnNames = true;
            exporter.RemoveDelimitersFromValue = true;
            exporter.CharacterEncoding = System.Text.Encoding.GetEncoding(1252);

            SetExporterFields(exporter);
            CreateLines(exporter);

            exporter.SaveCSVFile();
        }

        protected void SetExporterFields(CSVExporter csvExporter)
        {
            csvExporter.AddCSVField("DebiteurNummer");
            csvExporter.AddCSVField("FactuurNummer");   // Not a limit but 16 chars should be enough.
            csvExporter.AddCSVField("FactuurDatum");
            csvExporter.AddCSVField("VervalDatum");   // These due dates seems to have to be at least 90 days from the invoice date.
            csvExporter.AddCSVField("ValutaCode");
            csvExporter.AddCSVField("Omschrijving");
            csvExporter.AddCSVField("Referentie");
            csvExporter.AddCSVField("RekeningNummer");
            csvExporter.AddCSVField("OmschrijvingTransactie");
            csvExporter.AddCSVField("Kostenplaats1");
            csvExporter.AddCSVField("Kostenplaats2");
            csvExporter.AddCSVField("Kostenplaats3");
            csvExporter.AddCSVField("Aantal");
            csvExporter.AddCSVField("Gewicht");
            csvExporter.AddCSVField("Leverdatum");
            csvExporter.AddCSVField("Oogstjaar");
            csvExporter.AddCSVField("Project");
            csvExporter.AddCSVField("Debet");
            csvExporter.AddCSVField("Credit");
            csvExporter.AddCSVField("BtwCode");
            csvExporter.AddCSVField("BtwBedrag");
        }

        protected void CreateLines(CSVExporter csvExporter)
        {
            foreach (var invoice in GetInvoiceList())
            {
                var lines = invoice.CreateAccountingLines(false, false, AnonimizeData);

                if (lines.Count == 0)
                    continue;

                foreach (var line in lines)
                {
                    // Lines with a zero Amount are dropped even when their VatAmount is not zero.
                    if (line.Amount != decimal.Zero)
                        csvExporter.AddCSVLine(CreateCsvLine(invoice, line));
                }
            }
        }

        private List<string> CreateCsvLine(FinalInvoice invoice, AccountingLine line)
        {
            // Looked up for every line, although it depends only on the invoice's employee and
            // company.
            string costCenter = AccountingBookTools.Instance.GetBookNumberAsString(AccountingBook.CostCenter, invoice.EmployeeId, invoice.CompanyId);
            List<string> lineValues = new List<string>();

            // Invoice F100 with case numbers C7 gives "Factuur F100 inzake C7"; blank case numbers
            // leave only "Factuur F100".
            string description = "Factuur " + invoice.Number;
            if (!string.IsNullOrWhiteSpace(invoice.CaseNumbers))
                description += " inzake " + invoice.CaseNumbers;

            lineValues.Add(GetDebtorCode(invoice));
            lineValues.Add(invoice.Number);   // Max length is 16 chars
            lineValues.Add(FormatDate(invoice.Date));
            lineValues.Add(FormatDate(invoice.Date.AddDays(invoice.PayWithinDays)));
            // The currency code is fixed here rather than taken from the _currency field.
            lineValues.Add("EUR");
            lineValues.Add(description); // Omschrijving Factuur, This value is limited to 100 characters
            lineValues.Add(invoice.YourReference);
            lineValues.Add(FormatBookNumber(line.BookNumber));
            lineValues.Add(line.Description);
            lineValues.Add(costCenter);
            lineValues.Add(""); // Two Blank columns to compensate for not supporting extra cost centers
            lineValues.Add(""); // Two Blank columns to compensate for not supporting extra cost centers
            // These five blanks fill Aantal, Gewicht, Leverdatum, Oogstjaar and Project.
            lineValues.Add("");
            lineValues.Add("");
            lineValues.Add("");
            lineValues.Add("");
            lineValues.Add("");
            // A negative Amount goes to Debet and a non-negative one to Credit, each including
            // VAT; Amount −100 with VatAmount −21 gives Debet 121,00.
            lineValues.Add(line.Amount < decimal.Zero ? FormatAmount(line.Amount + line.VatAmount) : "");
            lineValues.Add(line.Amount >= decimal.Zero ? FormatAmount(line.Amount + line.VatAmount) : "");
            lineValues.Add(GetVatCode(invoice, line));
            // The VAT amount is written only for lines that are not debit lines.
            lineValues.Add(line.IsDebet ? "" : FormatAmount(line.VatAmount));

            return lineValues;
        }

        #region Private Methods
        private string FormatAmount(decimal amount)
        {
            // Taking the absolute value after rounding leaves the sign to the column choice;
            // −12.345 becomes 12,35.
            amount = Math.Abs(Math.Round(amount, 2, MidpointRounding.AwayFromZero));
            return amount.ToString("#############0.00").Replace('.', ',');
        }

        private string FormatDate(DateTime date)
        {
            return date.ToString("dd-MM-yyyy");
        }

        private string FormatBookNumber(int bookNumber)
        {
            // Numbers below 1000 are padded to four digits after an apostrophe, so 80 becomes
            // '0080 while 1200 stays 1200.
            if (bookNumber < 1000)
                return "'" + bookNumber.ToString("0000");
            else
                return bookNumber.ToString();
        }
        #endregion
    }
}
