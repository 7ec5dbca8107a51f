/*
 * Writes the invoices into an Excel workbook with the column titles in row 0 and one row per
 * non-VAT accounting line from row 1 onward. CreateLines walks the ordered invoice list and calls
 * CreateLine for each remaining line, passing a row counter that is shared by all invoices.
 * CreateLine fills all 18 columns of every row, writing null where a column does not apply. Save
 * receives _fileName by reference, so after the export the field holds whatever name Save left in
 * it.
 */
using System;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Export.XLSXExport;

namespace SolneTec.BusinessLayer.Export.Invoices
{
    public class ExportInvoicesToTwinfieldXls : ExportInvoicesToAccountingSystem
    {
        #region Public Methods
        public override void CreateExportFile()
        {
            ExcelWorkbook workbook = new();
            SetExporterFields(workbook);
            CreateLines(workbook);
            workbook.Save(ref _fileName, true);
        }
        #endregion

        #region Constructors
        public ExportInvoicesToTwinfieldXls()
        {
            // Zero rate maps to an empty VAT code; the other codes and the "VRK" journal are the
            // fallbacks that GetVatCode and GetJournalCode in the base class use.
            UsesVatCodes = true;
            DefaultVatCodes = new DefaultVatCodes
            {
                Zero = string.Empty,
                Low = "VL",
                High = "VH",
                ShiftedInsideEU = "ICP",
                NoVatOutsideEU = "EXP-BUI-EU"
            };
            DefaultJournalCode = "VRK";
        }
        #endregion

        protected void SetExporterFields(ExcelWorkbook document)
        {
            document.WriteCell(0, 0, "Code");
            document.WriteCell(0, 1, "Currency");
            document.WriteCell(0, 2, "Date");
            document.WriteCell(0, 3, "Period");
            document.WriteCell(0, 4, "Invoicenumber");
            document.WriteCell(0, 5, "Duedate");
            document.WriteCell(0, 6, "Number");
            document.WriteCell(0, 7, "GL-account");
            document.WriteCell(0, 8, "AP");
            document.WriteCell(0, 9, "Project");
            document.WriteCell(0, 10, "Amount");
            document.WriteCell(0, 11, "DebitCredit");
            document.WriteCell(0, 12, "Description");
            document.WriteCell(0, 13, "Vatcode");
            document.WriteCell(0, 14, "GoodsServices");
            document.WriteCell(0, 15, "Countrycode");
            document.WriteCell(0, 16, "Vatnumber");
            document.WriteCell(0, 17, "Performancedate");
        }

        protected void CreateLines(ExcelWorkbook document)
        {
            // Row 0 holds the titles, so data starts at 1; the counter only moves on for lines
            // that are actually written.
            int lineNumber = 1;
            var invoices = GetInvoiceList();
            foreach (FinalInvoice invoice in invoices)
            {
                var accountingLines = invoice.CreateAccountingLines(false, true, AnonimizeData);
                if (accountingLines.Count == 0)
                {
                    continue;
                }
                foreach (var accountingLine in accountingLines)
                {
                    if (AccountingBookTools.IsVatBook(accountingLine.Book))
                    {
                        continue;
                    }
                    CreateLine(lineNumber, invoice, accountingLine, document);
                    lineNumber++;
                }
            }
        }

        private void CreateLine(int lineNumber, FinalInvoice invoice, AccountingLine line, ExcelWorkbook document)
        {
            document.WriteCell(lineNumber, 0, GetJournalCode(invoice));
            // Every row takes the currency from the base-class _currency field, not from the
            // invoice.
            document.WriteCell(lineNumber, 1, _currency.Iso4217);
            document.WriteCell(lineNumber, 2, invoice.Date);
            // Period, due date, number and project are left empty.
            document.WriteCell(lineNumber, 3, null);
            document.WriteCell(lineNumber, 4, invoice.Number);
            document.WriteCell(lineNumber, 5, null);
            document.WriteCell(lineNumber, 6, null);
            document.WriteCell(lineNumber, 7, line.BookNumber.ToString());
            // Only the debit row names the debtor.
            document.WriteCell(lineNumber, 8, line.IsDebet ? GetDebtorCode(invoice) : string.Empty);
            document.WriteCell(lineNumber, 9, null);
            // The rounded amount keeps its sign and is written as a number, with direction given
            // by the DebitCredit column.
            document.WriteCell(lineNumber, 10, FormatAmount(line.Amount));
            document.WriteCell(lineNumber, 11, line.IsDebet ? "debit" : "credit");
            document.WriteCell(lineNumber, 12, Norlania.Library.DataTypes.StringTools.CutStringOnMaxLength(line.Description, 40));

            // Only credit rows get a VAT code.
            if (!line.IsDebet)
            {
                document.WriteCell(lineNumber, 13, GetVatCode(invoice, line));
            }
            else
            {
                document.WriteCell(lineNumber, 13, null);
            }
            // Credit rows of a no-VAT invoice inside the EU also get "services", the client's
            // country code, the client's VAT number with every non-alphanumeric character removed
            // ("AB 12.34" becomes "AB1234") and the invoice date as performance date. All other
            // rows clear these four cells.
            if (!line.IsDebet && invoice.NoVat && !invoice.OutsideEU)
            {
                document.WriteCell(lineNumber, 14, "services");
                document.WriteCell(lineNumber, 15, invoice.Client.CountryClass.Code);
                document.WriteCell(lineNumber, 16, Norlania.Library.DataTypes.StringTools.StripAllNonAlphanumericChars(invoice.Client.VatNumber));
                document.WriteCell(lineNumber, 17, invoice.Date);
            }
            else
            {
                document.WriteCell(lineNumber, 14, null);
                document.WriteCell(lineNumber, 15, null);
                document.WriteCell(lineNumber, 16, null);
                document.WriteCell(lineNumber, 17, null);
            }
        }

        /// <summary>
        /// Returns a decimal rather than text, so the cell stays numeric; 12.345 becomes 12.35.
        /// </summary>
        private decimal FormatAmount(decimal amount)
        {
            return decimal.Round(amount, 2, MidpointRounding.AwayFromZero);
        }
    }
}
