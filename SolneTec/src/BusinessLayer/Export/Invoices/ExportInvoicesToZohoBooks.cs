/*
 * Exports final invoices to a comma-separated file with quoted headers and values in Windows-1252,
 * one row per accounting line. Each row repeats the invoice date, number, customer, due date and
 * currency. SetExporterFields defines 15 columns, and CreateCsvLine must add its values in that
 * same order.
 */
using System;
using System.Collections.Generic;
using SolneTec.BusinessLayer.Entities;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.Export.Invoices
{
    // https://www.zoho.com/us/books/kb/general/import-invoices.html?src=zb-help-imports

    public class ExportInvoicesToZohoBooks : ExportInvoicesToAccountingSystem
    {
        public override void CreateExportFile()
        {
            CSVExporter csvExporter = new CSVExporter(_fileName);
            csvExporter.Delimiter = ",";
            csvExporter.ShowColumnNames = true;
            csvExporter.WrapValuesAndHeadersWithQuotes = true;
            csvExporter.CharacterEncoding = System.Text.Encoding.GetEncoding(1252);// Note: Zoho says UTF-8, but that doesn't give correct result
            
            SetExporterFields(csvExporter);
            CreateLines(csvExporter);

            csvExporter.SaveCSVFile();
        }

        protected void SetExporterFields(CSVExporter csvExporter)
        {
            csvExporter.AddCSVField("Invoice Date");
            csvExporter.AddCSVField("Invoice Number");
            csvExporter.AddCSVField("Invoice Status");
            csvExporter.AddCSVField("Customer Name");
            csvExporter.AddCSVField("Due Date");
            csvExporter.AddCSVField("Currency Code");
            csvExporter.AddCSVField("Item Desc");
            csvExporter.AddCSVField("Quantity");
            csvExporter.AddCSVField("Item Price");
            csvExporter.AddCSVField("Is Inclusive Tax");
            csvExporter.AddCSVField("Item Tax1");
            csvExporter.AddCSVField("Item Tax1 Type");
            csvExporter.AddCSVField("Item Tax1 %");
            csvExporter.AddCSVField("Payment Terms");
            csvExporter.AddCSVField("Is Digital Service");
        }

        protected void CreateLines(CSVExporter csvExporter)
        {
            foreach (FinalInvoice finalInvoice in GetInvoiceList())
            {
                // Invoices that yield no accounting lines add no rows.
                List<AccountingLine> lines = finalInvoice.CreateAccountingLines(false, false, AnonimizeData);

                if (lines.Count != 0)
                {
                    foreach (AccountingLine line in lines)
                        csvExporter.AddCSVLine(CreateCsvLine(finalInvoice, line));
                }
            }
        }

        private List<string> CreateCsvLine(FinalInvoice invoice, AccountingLine line)
        {
            List<string> recordValues = new List<string>();

            recordValues.Add(invoice.Date.ToString("yyyy-MM-dd")); //Invoice Date
            recordValues.Add(StringTools.CutStringOnMaxLength(invoice.Number, 50)); //InvoiceNumber
            recordValues.Add("open"); //Invoice Status
            recordValues.Add(StringTools.CutStringOnMaxLength(invoice.Client.CompanyOrPersonFullName, 100)); //Customer Name
            // The due date is the invoice date plus PayWithinDays days; the same day count goes to
            // Payment Terms.
            recordValues.Add(invoice.Date.AddDays(invoice.PayWithinDays).ToString("yyyy-MM-dd")); //Due Date
            recordValues.Add(_currency.Iso4217); //CurrencyCode
            recordValues.Add(StringTools.CutStringOnMaxLength(line.Description, 2000)); //Item Desc
            recordValues.Add("1"); //Quantity
            // Each line is sent as quantity 1 with its amount excluding VAT as the item price; Zoho adds the tax.
            recordValues.Add(FormatAmount(line.Amount)); //Item Price
            recordValues.Add("false"); //Is Inclusive Tax
            
            // Dutch VAT types: https://www.zoho.com/us/books/help/item-tax-types.html
            string taxType = (line.VatAmount == 0m) ? "BTW Nul" : Vat.IsReducedRate(invoice.Date, line.VatPercentage) ? "BTW Laag" : "BTW Hoog";

            // A zero VAT amount maps to the zero type before the rate is checked. Otherwise
            // Vat.IsReducedRate, given the invoice date and rate, chooses between the low and high
            // types.
            recordValues.Add(taxType); //Item Tax1
            recordValues.Add("ItemAmount"); //Item Tax1 Type
            // The rate is written as a whole-number percentage, so 0.21 gives 21; fractional
            // percentages are rounded to whole numbers.
            recordValues.Add((line.VatPercentage * 100).ToString("N0")); //Item Tax1 %
            recordValues.Add(invoice.PayWithinDays.ToString()); //Payment Terms
            recordValues.Add("false"); //Is Digital Service
            
            return recordValues;
        }

        /// <summary>
        /// The invariant culture always gives a dot separator, and F defaults to two decimals
        /// there, so 12.5 gives 12.50.
        /// </summary>
        private string FormatAmount(decimal amount)
        {
            return amount.ToString("F", System.Globalization.CultureInfo.InvariantCulture);
        }

    }
}
