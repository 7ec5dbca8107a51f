/*
 * Writes the invoices as a headerless Windows-1252 CSV file of booking rows for an accounting
 * package. CreateExportFile gets the ordered invoice list from the base class and registers the
 * column layout through SetExporterFields. For each invoice that yields accounting lines,
 * CreateAccountingLines writes one row per line, leaving out VAT lines. The values built for a row
 * are purely positional, so their order and count (40) must stay in step with the 40 fields
 * registered in SetExporterFields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.Export.Invoices;
public class ExportInvoicesToExactGlobeCsv : ExportInvoicesToAccountingSystem
{
    public ExportInvoicesToExactGlobeCsv()
    {
        // These defaults feed GetJournalCode and GetVatCode in the base class; zero rate,
        // EU-shifted and outside-EU all map to the same code "0".
        DefaultJournalCode = "70";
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

    public override void CreateExportFile()
    {
        IOrderedEnumerable<FinalInvoice> invoices = GetInvoiceList();
        // With ShowColumnNames off, the field names registered below only fix the number and order
        // of columns.
        CSVExporter csvExporter = new(_fileName)
        {
            ShowColumnNames = false,
            CharacterEncoding = Encoding.GetEncoding(1252)
        };
        SetExporterFields(csvExporter);
        foreach (var invoice in invoices)
        {
            // An invoice that produces no accounting lines is skipped, so it adds no rows.
            List<AccountingLine> lines = invoice.CreateAccountingLines(false, true, AnonimizeData);
            if (lines.Count == 0)
            {
                continue;
            }
            CreateAccountingLines(csvExporter, invoice, lines);
        }
        // The file is written once, after every invoice has added its rows.
        csvExporter.SaveCSVFile();
    }

    /// <summary>
    /// Repeated "empty" names are placeholders that hold a column position; removing one shifts
    /// every later column out of line with the values built in CreateAccountingLines.
    /// </summary>
    protected void SetExporterFields(CSVExporter csvExporter)
    {
        csvExporter.AddCSVField("regelnummer");
        csvExporter.AddCSVField("dagboektype");
        csvExporter.AddCSVField("dagboek");
        csvExporter.AddCSVField("periode");
        csvExporter.AddCSVField("boekjaar");
        csvExporter.AddCSVField("boekstuknummer");
        csvExporter.AddCSVField("omschrijving");
        csvExporter.AddCSVField("datum");
        csvExporter.AddCSVField("grootboekrekening");
        csvExporter.AddCSVField("debiteur");
        csvExporter.AddCSVField("crediteur");
        csvExporter.AddCSVField("empty");
        csvExporter.AddCSVField("bedrag");
        csvExporter.AddCSVField("journaliseren");
        csvExporter.AddCSVField("valuta");
        csvExporter.AddCSVField("wisselkoers");
        csvExporter.AddCSVField("betalingskorting");
        csvExporter.AddCSVField("bedragkredietbeperking");
        csvExporter.AddCSVField("vervaldatumfactuur");
        csvExporter.AddCSVField("datumkredietbeperking");
        csvExporter.AddCSVField("empty");
        csvExporter.AddCSVField("empty");
        csvExporter.AddCSVField("weeknummer");
        csvExporter.AddCSVField("betaalreferentie");
        csvExporter.AddCSVField("betaalwijze");
        csvExporter.AddCSVField("g-rekening");
        csvExporter.AddCSVField("empty");
        csvExporter.AddCSVField("empty");
        csvExporter.AddCSVField("empty");
        csvExporter.AddCSVField("empty");
        csvExporter.AddCSVField("empty");
        csvExporter.AddCSVField("stornoboeking");
        csvExporter.AddCSVField("empty");
        csvExporter.AddCSVField("empty");
        csvExporter.AddCSVField("empty");
        csvExporter.AddCSVField("empty");
        csvExporter.AddCSVField("empty");
        csvExporter.AddCSVField("empty");
        csvExporter.AddCSVField("empty");
        csvExporter.AddCSVField("empty");
    }

    private void CreateAccountingLines(CSVExporter csvExporter, FinalInvoice invoice, List<AccountingLine> accountingLines)
    {
        // lineNumber counts only the rows written for this invoice, so row 0 is the first written
        // line: it gets no ledger account, gets "N" in the journalise column and carries the
        // invoice number as payment reference.
        int lineNumber = 0;
        foreach (var accountingLine in accountingLines)
        {
            // VAT lines (the only ones with a VAT base amount) are skipped, so VAT is carried on the revenue
            // line through the VAT code and VAT amount columns instead.
            if (accountingLine.VatBaseAmount != 0)
            {
                continue;
            }
            // Worked example: an invoice dated 15-03-2024 numbered "F-2024/0012" gives period "3",
            // year "24", booking number "20240012" (digits only, limited to 8) and date
            // "15032024". The VAT amount column is the line amount times its VatPercentage,
            // rounded by FormatAmount.
            List<string> csvLine = new()
            {
                lineNumber.ToString(),
                CreateValidString("V", 1),
                CreateValidString(GetJournalCode(invoice), 3),
                CreateValidString(invoice.Date.Month.ToString(), 3),
                CreateValidString(invoice.Date.ToString("yy"), 2),
                CreateValidString(StringTools.StripAllNonDigits(invoice.Number), 8),
                CreateValidString(accountingLine.Description, 60),
                invoice.Date.ToString("ddMMyyyy"),
                lineNumber > 0 ? CreateValidString(accountingLine.BookNumber.ToString(), 9) : string.Empty,
                CreateValidString(GetDebtorCode(invoice), 6),
                string.Empty,
                string.Empty,
                FormatAmount(accountingLine.Amount),
                lineNumber == 0 ? CreateValidString("N", 1) : string.Empty, // Journaliseren
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                CreateValidString(GetVatCode(invoice, accountingLine), 3),
                FormatAmount(accountingLine.Amount * accountingLine.VatPercentage),
                string.Empty,
                lineNumber == 0 ? CreateValidString(invoice.Number, 20) : string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
            };
            // Incrementing after the row is built gives the first row 0, and skipped VAT lines
            // leave no gaps in the numbering.
            lineNumber++;
            csvExporter.AddCSVLine(csvLine);
        }
    }

    /// <summary>
    /// Rounds half away from zero (12.345 becomes 12.35, -12.345 becomes -12.35) and prints at
    /// least one integer digit and exactly two decimals without grouping. The Replace turns a
    /// culture decimal comma into a point, so "12,35" becomes "12.35".
    /// </summary>
    private string FormatAmount(decimal amount)
    {
        amount = decimal.Round(amount, 2, MidpointRounding.AwayFromZero);
        return amount.ToString("#############0.00").Replace(',', '.');
    }
}
