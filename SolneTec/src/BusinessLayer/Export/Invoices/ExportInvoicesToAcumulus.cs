/*
 * Exports final invoices to a semicolon-separated file with a header row, one row per accounting
 * line, with the debtor's name and address repeated on each row. SetExporterFields adds 19 column
 * names, and CreateCsvLine must return its values in that same order.
 */
using System;
using System.Collections.Generic;
using SolneTec.BusinessLayer.Entities;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.Export.Invoices
{
    public class ExportInvoicesToAcumulus : ExportInvoicesToAccountingSystem
    {
        public override void CreateExportFile()
        {
            CSVExporter csvExporter = new CSVExporter(_fileName);
            csvExporter.Delimiter = ";";
            csvExporter.ShowColumnNames = true;
            
            SetExporterFields(csvExporter);
            CreateLines(csvExporter);

            csvExporter.SaveCSVFile();
        }

        protected void SetExporterFields(CSVExporter csvExporter)
        {
            csvExporter.AddCSVField("datum");
            csvExporter.AddCSVField("debiteur_naam1");
            csvExporter.AddCSVField("debiteur_naam2");
            csvExporter.AddCSVField("debiteur_adres1");
            csvExporter.AddCSVField("debiteur_adres2");
            csvExporter.AddCSVField("debiteur_postcode");
            csvExporter.AddCSVField("debiteur_plaats");
            csvExporter.AddCSVField("debiteur_email");
            csvExporter.AddCSVField("gebruik_bestaande_debiteur");
            csvExporter.AddCSVField("factuurID");
            csvExporter.AddCSVField("factuurnummer");
            csvExporter.AddCSVField("product_omschrijving");
            csvExporter.AddCSVField("product_prijs_per_eenheid_ex_btw");
            csvExporter.AddCSVField("product_btw_tarief");
            csvExporter.AddCSVField("product_aantal");
            csvExporter.AddCSVField("product_subtotaal_ex_btw");
            csvExporter.AddCSVField("product_subtotaal_in_btw");
            csvExporter.AddCSVField("factuur_typenummer");
            csvExporter.AddCSVField("debiteur_land");
        }
            
        protected void CreateLines(CSVExporter csvExporter)
        {
            foreach (FinalInvoice finalInvoice in GetInvoiceList())
            {
                List<AccountingLine> lines = finalInvoice.CreateAccountingLines(false, false, AnonimizeData);

                if (lines.Count != 0)
                {
                    foreach (AccountingLine line in lines)
                        csvExporter.AddCSVLine(CreateCsvLine(finalInvoice, line));
                }
            }
        }
            
        /// <summary>
        /// When AnonimizeData is set, the client is swapped for its anonimized copy before any
        /// field is read. Names, address and email then all come from that copy.
        /// </summary>
        private List<string> CreateCsvLine(FinalInvoice invoice, AccountingLine line)
        {
            Client client = invoice.Client;
            if (AnonimizeData)
                client = client.Anonimize();

            // Splits on carriage returns and line feeds and drops empty parts, so both CRLF and LF
            // separators work. The first part becomes the last name and the second the first name;
            // a missing part becomes an empty string.
            string[] names = client.LastNameFirstNameWithNewLine.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);          
            string lastName = names.Length > 0 ? names[0] : string.Empty;
            string firstName = names.Length > 1 ? names[1] : string.Empty;
            
            // Each accounting line is sent as a product with quantity 1, so the unit price and the
            // subtotal excluding VAT are both the line amount. The subtotal including VAT is
            // amount × (1 + rate), so 100.00 at 0.21 gives 121.00.
            return new List<string>()
			{
				FormatDate(invoice.Date), //datum
				lastName, //debiteur_naam1
				firstName, //debiteur_naam2
				client.StreetName + " " + client.HouseNumber, //debiteur_adres1
				string.Empty, //debiteur_adres2
				client.PostalCode, //debiteur_postcode
				client.City, //debiteur_plaats
				client.GetFirstEmailAddress(), //debiteur_email
				"1", // gebruik_bestaande_debiteur
				StringTools.StripAllNonDigits(invoice.Number), //factuurID
				invoice.Number, //factuurnummer
				line.Description, // product_omschrijving
				FormatAmount(line.Amount), // product_prijs_per_eenheid_ex_btw
				FormatPercentage(line.VatPercentage),   // product_btw_tarief
				"1", // product_aantal
				FormatAmount(line.Amount), // product_subtotaal_ex_btw
				FormatAmount(line.Amount * (1 + line.VatPercentage)), // product_subtotaal_in_btw
				"1", // factuur_typenummer
				client.Country //debiteur_land
				};
        }

        private string FormatDate(DateTime date)
        {
            return date.ToString("dd-MM-yyyy");
        }

        /// <summary>
        /// No explicit rounding step here; the format string itself cuts to two decimals, and the
        /// replace keeps a dot separator.
        /// </summary>
        private string FormatAmount(decimal amount)
        {
            return amount.ToString("#############0.00").Replace(',', '.');
        }
 
        /// <summary>
        /// Turns a fraction into a percentage with up to two decimals and no trailing zeros: 0.21
        /// gives 21, 0.055 gives 5.5 and zero gives 0.
        /// </summary>
        private string FormatPercentage(decimal percentage)
        {
            return (percentage * 100).ToString("##0.##").Replace(',', '.');
        }
    }
}
