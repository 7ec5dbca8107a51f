/*
 * Turns the invoices from GetInvoiceList into a comma file with no header row, one row per
 * accounting line that is neither on a VAT book nor zero. CreateExportFile configures a
 * CSVExporter, registers 40 blank columns so each row's length is checked, then adds the rows and
 * saves. Each row is first filled into an FmutaLine, whose ToList fixes the field positions and
 * whose helpers turn amounts and dates into text. Only the row numbered 0 within an invoice
 * carries the due date.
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
	/// Headerless, fully quoted comma export with a fixed 40 columns per line.
	/// </summary>
	public class ExportInvoicesToFmuta : ExportInvoicesToAccountingSystem
	{
        /// <summary>
        /// Must equal the number of entries in FmutaLine.ToList, since the column count is checked
        /// on every line.
        /// </summary>
        private const int _columnCount = 40;

        #region ExportToAccountingSystem Member's implementation
        public override void CreateExportFile()
        {
            CSVExporter exporter = new CSVExporter(_fileName);
            exporter.Delimiter = ",";
            // Must be set before SetExporterFields runs, because while column names are shown
            // AddCSVField rejects the empty names added there.
            exporter.ShowColumnNames = false;
            // Set before any fields or lines are added, so every written value, empty and null
            // ones included, ends up inside quotes.
            exporter.WrapValuesAndHeadersWithQuotes = true;
            // Columns go in before lines, because each added line is counted against the columns
            // registered so far.
            SetExporterFields(exporter);
            CreateLines(exporter);

            exporter.SaveCSVFile();
        }

        protected void SetExporterFields(CSVExporter csvExporter)
        {
            // The names stay empty because they are never written; only their count matters.
            for (int i = 0; i < _columnCount; i++)
            {
                csvExporter.AddCSVField("");
            }
        }

        protected void CreateLines(CSVExporter csvExporter)
        {
            foreach (var invoice in GetInvoiceList())
            {
                var lines = invoice.CreateAccountingLines(false, true, AnonimizeData);

                if (lines.Count == 0)
                    continue;

                // Line numbers restart at 0 for each invoice, so the first written line of an
                // invoice is its header line (IsKopregel). Skipped VAT-book and zero-amount lines
                // do not use up a number.
                int lineNumber = 0;

                foreach (var line in lines)
                {
                    // Lines on a VAT book are left out, but the VAT of each remaining line is
                    // still written through its BtwCode and BtwBedrag fields.
                    if (AccountingBookTools.IsVatBook(line.Book))
                        continue;

                    // Only Amount is checked, so a line with a zero Amount is dropped even when
                    // its VatAmount is not zero.
                    if (line.Amount == decimal.Zero)
                        continue;
                    csvExporter.AddCSVLine(CreateCsvLine(lineNumber, invoice, line));
                    lineNumber++;
                }
            }
        }

        #endregion

        private List<string> CreateCsvLine(int lineNumber, FinalInvoice invoice, AccountingLine line)
        {
            // Periode and Boekjaar both come from the invoice date, so Periode runs from 1 to 12,
            // and the due date is that date plus PayWithinDays.
            var FmutaLine = new FmutaLine()
            {
                Regelnummer = lineNumber,
                Dagboektype = "V",  // Verkoopdagboek
                Dagboek = GetJournalCode(invoice),  // Needs to be assigned to a registered but unused journal number Fmuta settings
                Periode = invoice.Date.Month,
                Boekjaar = invoice.Date.Year,
                Boekstuknummer = StringTools.GetLastXDigits(invoice.Number, 10),
                Omschrijving = line.Description,
                Grootboekrekening = line.BookNumber.ToString(),
                Datum = invoice.Date,
                Debiteur = GetDebtorCode(invoice),
                Bedrag = line.Amount,
                BtwCode = GetVatCode(invoice, line),
                BtwBedrag = line.VatAmount,
                VervaldatumFactuur = invoice.Date.AddDays(invoice.PayWithinDays)
            };


            // The values are returned unquoted; CSVExporter adds the quotes when the file is
            // saved.
            return FmutaLine.ToList();
        }

        private class FmutaLine
        {
            public int Regelnummer;
            public string Dagboektype;
            public string Dagboek;
            public int Periode;
            public int Boekjaar;
            public string Boekstuknummer;
            public string Omschrijving;
            public DateTime Datum;
            public string Grootboekrekening;
            public string Debiteur;
            public decimal Bedrag;
            public string BtwCode;
            public decimal BtwBedrag;
            public DateTime VervaldatumFactuur;

            /// <summary>
            /// Decides whether the due date is written; on every other line of the invoice that
            /// field stays empty.
            /// </summary>
            public bool IsKopregel => Regelnummer == 0;

            public List<string> ToList()
            {
                // The position in this list is the field position in the file; nulls are written
                // as empty quoted fields.
                return new List<string>
                {
                    Regelnummer.ToString(),
                    StringTools.CutStringOnMaxLength(Dagboektype, 1),
                    StringTools.CutStringOnMaxLength(Dagboek, 3),
                    Periode.ToString(),
                    Boekjaar.ToString(),
                    Boekstuknummer,
                    Omschrijving,
                    FormatDate(Datum),
                    Grootboekrekening,
                    Debiteur,
                    null,
                    null,
                    FormatAmount(Bedrag),
                    null,
                    null,
                    null,
                    null,
                    null,
                    IsKopregel ? FormatDate(VervaldatumFactuur) : null,
                    null,
                    BtwCode,
                    FormatAmount(BtwBedrag),
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                };
            }

            string FormatAmount(decimal amount)
            {
                // Rounds half away from zero to two decimals, e.g. 12.345 gives 12.35 and -2.005
                // gives -2.01.
                amount = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
                // The format has no group separator, so the only comma that can appear is a
                // culture's decimal comma, which becomes a point; the sign is kept, e.g. -2.01
                // gives "-2.01".
                return amount.ToString("#############0.00").Replace(',', '.');
            }

            string FormatDate(DateTime date)
            {
                // Date without separators, e.g. 5 March 2024 gives "05032024".
                return date.ToString("ddMMyyyy");
            }
        }
    }
}
