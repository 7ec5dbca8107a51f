/*
 * Writes the invoices as a semicolon-separated Windows-1252 CSV file with a header row and one row
 * per accounting line, VAT lines included. CreateCsvLine gives each row a record type: "F" for the
 * debtors-book line, "B" for VAT-book lines and "G" for the rest. That type decides which amount
 * columns are filled and how the reference text is built. The invoice-total column comes from
 * _invoiceTotal, which only an "F" row updates, so its value on each row depends on the order of
 * the lines.
 */
using System;
using System.Collections.Generic;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.Export.Invoices
{
    public class ExportInvoicesToUnit4 : ExportInvoicesToAccountingSystem
    {
        #region Constructors
        public ExportInvoicesToUnit4()
        {
            UsesVatCodes = true;
            DefaultVatCodes = new DefaultVatCodes
            {
                Zero = "0",
                Low = "1",
                High = "2",
                ShiftedInsideEU = "0",
                NoVatOutsideEU = "0"
            };
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The column titles are written because ShowColumnNames is on.
        /// </summary>
        public override void CreateExportFile()
        {
            CSVExporter csvExporter = new(_fileName)
            {
                Delimiter = ";",
                ShowColumnNames = true,
                CharacterEncoding = System.Text.Encoding.GetEncoding(1252),
            };
            SetExporterFields(csvExporter);
            CreateLines(csvExporter);
            csvExporter.SaveCSVFile();
        }
        #endregion

        protected const string DEFAULT_ZERO = "0";

        /// <summary>
        /// Set by each "F" row to that line's amount; every later row repeats this value until the
        /// next "F" row. Before any "F" row has been written it is 0.
        /// </summary>
        private decimal _invoiceTotal;

        protected void SetExporterFields(CSVExporter csvExporter)
        {
            csvExporter.AddCSVField("Dagboek");
            csvExporter.AddCSVField("Boekjaar");
            csvExporter.AddCSVField("Periode");
            csvExporter.AddCSVField("Recordtype");
            csvExporter.AddCSVField("Debiteurennummer");
            csvExporter.AddCSVField("Factuurnummer");
            csvExporter.AddCSVField("Betalingskenmerk");
            csvExporter.AddCSVField("Factuurdatum");
            csvExporter.AddCSVField("Factuurbedrag");
            csvExporter.AddCSVField("Grootboekrekening");
            csvExporter.AddCSVField("BTW berekenen (J=binnenland, V=EU, N=buiten EU)");
            csvExporter.AddCSVField("BTW scenario (6=binnenland, 7=EU, 8=buiten EU)");
            csvExporter.AddCSVField("Bedrag exclusief BTW");
            csvExporter.AddCSVField("BTW bedrag");
            csvExporter.AddCSVField("BTW code");
            csvExporter.AddCSVField("BTW soort (D=Dienst)");
            csvExporter.AddCSVField("Referentie");
            csvExporter.AddCSVField("Dossier");
        }

        protected void CreateLines(CSVExporter csvExporter)
        {
            var invoices = GetInvoiceList();
            foreach (FinalInvoice invoice in invoices)
            {
                // Unlike the other exports here, the first argument is true, and VAT lines are not
                // filtered out below.
                List<AccountingLine> lines = invoice.CreateAccountingLines(true, true, AnonimizeData);
                if (lines.Count == 0)
                {
                    continue;
                }
                foreach (var line in lines)
                {
                    csvExporter.AddCSVLine(CreateCsvLine(invoice, line));
                }
            }
        }

        private List<string> CreateCsvLine(FinalInvoice invoice, AccountingLine line)
        {
            List<string> csvLine = new();
            csvLine.Add(GetJournalCode(invoice));
            csvLine.Add(invoice.Date.Year.ToString());
            csvLine.Add(invoice.Date.Month.ToString());
            string recordType = "G";
            if (line.Book.ConfigurationKey == AccountingBook.Debtors.ConfigurationKey)
            {
                recordType = "F";
                _invoiceTotal = line.Amount;
            }
            else if (AccountingBookTools.IsVatBook(line.Book))
            {
                recordType = "B";
            }
            csvLine.Add(recordType);
            // The debtor number is reduced to its digits.
            csvLine.Add(Norlania.Library.DataTypes.StringTools.StripAllNonDigits(GetDebtorCode(invoice)));
            // The invoice number is reduced to letters and digits and cut to 8, so "F-2024/0012"
            // becomes "F20240012" and then "F2024001". The payment reference on the next line
            // keeps the original number, cut to 16.
            csvLine.Add(Norlania.Library.DataTypes.StringTools.CutStringOnMaxLength(Norlania.Library.DataTypes.StringTools.StripAllNonAlphanumericChars(invoice.Number), 8));
            csvLine.Add(Norlania.Library.DataTypes.StringTools.CutStringOnMaxLength(invoice.Number, 16));
            csvLine.Add(FormatDate(invoice.Date));
            csvLine.Add(FormatAmount(_invoiceTotal));
            csvLine.Add(line.BookNumber.ToString());
            // The calculation flag and the scenario go in pairs, matching the header: outside the
            // EU without VAT is N/8, other no-VAT invoices are V/7, and everything else is J/6.
            if (invoice.OutsideEU && invoice.NoVat)
            {
                csvLine.Add("N");
                csvLine.Add("8");
            }
            else if (invoice.NoVat)
            {
                csvLine.Add("V");
                csvLine.Add("7");
            }
            else
            {
                csvLine.Add("J");
                csvLine.Add("6");
            }
            // The amount excluding VAT is the line amount on "G" rows, the VAT base on "B" rows,
            // and empty on the "F" row.
            if (recordType == "G")
            {
                csvLine.Add(FormatAmount(line.Amount));
            }
            else if (recordType == "B")
            {
                csvLine.Add(FormatAmount(line.VatBaseAmount));
            }
            else
            {
                csvLine.Add(string.Empty);
            }
            // Only "B" rows carry a VAT amount, which is the VAT line's own amount.
            if (recordType == "B")
            {
                csvLine.Add(FormatAmount(line.Amount));
            }
            else
            {
                csvLine.Add(string.Empty);
            }
            csvLine.Add(GetVatCode(invoice, line));
            csvLine.Add("D");
            string reference;
            // When anonymising, the concerning text is blanked so it never reaches the reference.
            string concerning = AnonimizeData ? string.Empty : invoice.Concerning;
            // Example: number "2024-0012" with concerning "123/45" gives "2024-0012, 123/45"; an
            // empty concerning gives just "2024-0012".
            if (recordType == "F")
            {
                //Pak factuurnummer en het zaaknummer
                reference = StringTools.JoinSkipEmpty(", ", invoice.Number, concerning);
            }
            else if (recordType == "B")
            {
                reference = line.Description;
            }
            else
            {
                //Pak de omschrijving
                reference = StringTools.MultiReplaceCaseInsensitive(line.Description, new Tuple<string, string>[]
                {
                    new("Kantoorkosten", "kk"),
                    new("Eigen bijdrage", "eb"),
                    new("Honorarium", "hon"),
                    new("uittrekselkosten", "uittr"),
                    new("kosten uittreksel", "uittr"),
                    new("Kilometervergoeding", "kmv"),
                    new("Vergoeding", "verg"),
                    new("Verschotten", "versch"),
                    new("Verschot", "versch"),
                    new("Voorschot", "voorsch"),
                    new("Raad voor Rechtsbijstand", "RvR"),
                    new("gemeente", "gem"),
                    new("aangetekende", "aanget"),
                    new("Af: ", string.Empty),
                    new(Configuration.Instance.CurrencySymbol, string.Empty),
                });
                //Strip extra spaces
                reference = reference.Replace("  ", " ");
                //Concat casenummer if short enough
                if (reference.Length < 25 && !string.IsNullOrWhiteSpace(concerning))
                {
                    // Concerning is only added when the shortened description is under 25
                    // characters; CreateValidString then limits the total to 30.
                    reference += " " + concerning;
                }
            }
            csvLine.Add(CreateValidString(reference, 30));
            // The dossier column takes the invoice's case numbers, limited to 8 characters.
            csvLine.Add(CreateValidString(invoice.CaseNumbers, 8));
            return csvLine;
        }

        /// <summary>
        /// Rounds half away from zero and forces a decimal comma, so -12.345 becomes "-12,35".
        /// </summary>
        private string FormatAmount(decimal amount)
        {
            amount = decimal.Round(amount, 2, MidpointRounding.AwayFromZero);
            return amount.ToString("########0.00").Replace('.', ',');
        }

        /// <summary>
        /// For example, 15 March 2024 becomes "20240315".
        /// </summary>
        private string FormatDate(DateTime date)
        {
            return date.ToString("yyyyMMdd");
        }
    }
}
