/*
 * Writes the invoices as a tab-separated, headerless Windows-1252 file of booking rows, plus a
 * companion ".msk" settings file that tells the importer how to read it. CreateExportFile
 * registers 17 positional columns, writes one row per non-VAT accounting line through CreateLines
 * and CreateCsvLine, saves the data file, and then writes the settings file next to it. The
 * "[FILES]" entry lists the 17 column names in the same order as the values CreateCsvLine returns,
 * so both must change together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.Export.Invoices;
public class ExportInvoicesToImuis : ExportInvoicesToAccountingSystem
{
    #region Contructors
    public ExportInvoicesToImuis()
    {
        DefaultJournalCode = "10";
        UsesVatCodes = true;
        DefaultVatCodes = new DefaultVatCodes
        {
            Zero = "10",
            Low = "11",
            High = "12",
            ShiftedInsideEU = "28",
            NoVatOutsideEU = "20"
        };
    }
    #endregion

    protected const string DEFAULT_ZERO = "0";

    /// <summary>
    /// The same code page is used for the data file (through the exporter) and for the settings
    /// file.
    /// </summary>
    private readonly Encoding _encoding = Encoding.GetEncoding(1252);

    #region Public Methods
    public override void CreateExportFile()
    {
        CSVExporter csvExporter = new(_fileName)
        {
            CharacterEncoding = _encoding,
            Delimiter = "\t",
            ShowColumnNames = false,
        };
        SetExporterFields(csvExporter);
        CreateLines(csvExporter);
        csvExporter.SaveCSVFile();
        SaveSettingFile();
    }
    #endregion

    protected void SetExporterFields(CSVExporter csvExporter)
    {
        // The names "0" to "16" only set the column count, because no header row is written.
        for (int x = 0; x < 17; x++)
        {
            csvExporter.AddCSVField(x.ToString());
        }
    }

    private void SaveSettingFile()
    {
        // The settings file keeps the data file's path and only swaps the extension, so
        // "export.txt" becomes "export.msk".
        string filename = Path.ChangeExtension(_fileName, ".msk");
        StringBuilder sb = new();
        sb.AppendLine("[SETTINGS]");
        sb.AppendLine("FILETYPE=TAB");
        sb.AppendLine("MAXWARNINGS=5000");
        sb.AppendLine("MAXERRORS=5000");
        sb.AppendLine("BOOLEANTRUE=J");
        sb.AppendLine("BOOLEANFALSE=N");
        sb.AppendLine("FORMATDATE=7");
        sb.AppendLine("FORMATFLOAT=5");
        sb.AppendLine("IMPORTPATH=<IMPORTPATH>");
        sb.AppendLine("EXPORTPATH=<EXPORTPATH>");
        sb.AppendLine("IMPORTDLLFILE=");
        sb.AppendLine("EXPORTDLLFILE=");
        sb.AppendLine("MESSAGES=1");
        sb.AppendLine("ESCAPEDSTRINGS=0");
        sb.AppendLine("QUOTEDSTRINGS=0");
        sb.AppendLine("BACKUP=0");
        sb.AppendLine("REMOVEFILE=0");
        sb.AppendLine("TIMELOG=0");
        sb.AppendLine("READONLY=0");
        sb.AppendLine("HEADER=0");
        sb.AppendLine("IGNOREHEADER=0");
        sb.AppendLine("CUSTOM=1");
        sb.AppendLine("[FILES]");
        // Only the file name of the data file is written, without its directory, and the column
        // list after "Boekingsregels" maps each tab-separated position to an import field.
        sb.AppendFormat("5={0},BOE,Boekingsregels,INSERTORUPDATE,NOBUF,JR,PN,DAGB -r\"NR\",REK,FACT,BEDRBOEK,BTW -r\"NR\",BEDRBTW,BOEKSTUK,DAT,TEGREK -r\"NR\",OMSCHR,OPM,STORNO -d\"N\",KDR -r\"NR\",KPL -r\"NR\",GRPROW",
                        Path.GetFileName(_fileName));
        using StreamWriter sw = new(filename, false, _encoding);
        sw.Write(sb.ToString());
        sw.Close();
    }

    protected void CreateLines(CSVExporter csvExporter)
    {
        var invoices = GetInvoiceList();
        foreach (FinalInvoice invoice in invoices)
        {
            var accountingLines = invoice.CreateAccountingLines(false, true, AnonimizeData);
            foreach (AccountingLine line in accountingLines)
            {
                // VAT-book lines are left out; VAT reaches the file through the code and amount
                // columns on the credit rows.
                if (AccountingBookTools.IsVatBook(line.Book))
                {
                    continue;
                }
                csvExporter.AddCSVLine(CreateCsvLine(invoice, line));
            }
        }
    }

    /// <summary>
    /// The debit row uses the debtor code as account and fills the invoice column, with the amount
    /// unchanged. Each credit row uses the ledger book number, negates the amount (100.00 becomes
    /// -100.00) and adds the VAT code and the negated VAT amount. The STORNO column is "N" for
    /// debit invoices and "J" otherwise, and the last column is -1 for debit rows and -2 for credit
    /// rows.
    /// </summary>
    private List<string> CreateCsvLine(FinalInvoice invoice, AccountingLine line)
    {
        return new()
        {
            invoice.Date.Year.ToString(),
            invoice.Date.Month.ToString(),
            GetJournalCode(invoice),
            line.IsDebet ? GetDebtorCode(invoice) : line.BookNumber.ToString(),
            line.IsDebet ? invoice.Number : string.Empty,
            FormatAmount(line.IsDebet ? line.Amount : -1 * line.Amount),
            line.IsDebet ? string.Empty : GetVatCode(invoice, line),
            line.IsDebet ? string.Empty : FormatAmount(-1 * line.Amount * line.VatPercentage),
            invoice.Number,
            invoice.Date.ToString("dd-MM-yyyy"),
            "2000",
            CreateValidString(line.Description, 40),
            string.Empty,
            invoice.IsDebet ? "N" : "J",
            string.Empty,
            string.Empty,
            line.IsDebet ? "-1" : "-2",
        };
    }

    /// <summary>
    /// Rounds half away from zero to two decimals and forces a decimal point, so -1 × 12.345 gives
    /// "-12.35".
    /// </summary>
    private string FormatAmount(decimal amount)
    {
        amount = decimal.Round(amount, 2, MidpointRounding.AwayFromZero);
        return amount.ToString("#############0.00").Replace(',', '.');
    }
}
