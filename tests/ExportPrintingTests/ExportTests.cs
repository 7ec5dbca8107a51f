/*
 * Checks two exporters. CSVExporter must quote a value that holds the delimiter only once. The
 * debtor export must write a tab-separated file that is read back in code page 1252. The debtor
 * test saves a client with an invoice dated inside the export period, runs the export and splits
 * its one line on tabs.
 */
using BusinessLayerTests;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Export;
using SolneTec.BusinessLayer.Export.Debtors;
using Xunit;

namespace ExportPrintingTests
{
    public class CsvExporterTests
    {
        [Fact]
        public void ValueWithTheDelimiterIsQuotedOnce()
        {
            string path = Path.GetTempFileName();
            // With no header line, the file holds only the one data line.
            var csv = new CSVExporter(path) { ShowColumnNames = false };
            csv.SetExporterFields(2);
            // The first value comes quoted already, as CreateValidString gives it.
            csv.AddCSVLine(new List<string> { "\"1001, fee\"", "Jansen, Piet" });
            csv.SaveCSVFile();
            // The value already in quotes stays as it is, and the one with a comma gets quotes, so
            // each has a single pair.
            Assert.Equal("\"1001, fee\",\"Jansen, Piet\"" + Environment.NewLine, File.ReadAllText(path));
            File.Delete(path);
        }
    }

    /// <summary>
    /// Exports on MariaDB (IXMEMEX_TEST_MYSQL).
    /// </summary>
    public class DebtorExportTests : IClassFixture<SolneTecDatabase>
    {
        public DebtorExportTests(SolneTecDatabase db)
        {
            db.Connect();
        }

        [Fact]
        public void Imuis_WritesTheDebtorOfThePeriodInCodePage1252()
        {
            var client = new Client { CompanyName = "Café Noord", Number = "1001", City = "Utrecht", Country = "NL" };
            client.Save();
            new FinalInvoice { ClientId = client.Id, Date = new DateTime(2026, 3, 2), Number = "20260001" }.Save();
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");

            var export = new ExportDebtorsToImuis { StartDate = new DateTime(2026, 3, 1), EndDate = new DateTime(2026, 3, 31), FileName = path };
            export.CreateExportFile();

            byte[] bytes = File.ReadAllBytes(path);
            Assert.Contains((byte)0xE9, bytes); // é in code page 1252
            // The trailing line break is trimmed before splitting, so the last field holds no CR
            // or LF.
            string[] fields = Encoding.GetEncoding(1252).GetString(bytes).TrimEnd('\r', '\n').Split('\t');
            Assert.Equal(20, fields.Length);
            Assert.Equal("1001", fields[0]);
            Assert.Equal("\"Café Noord\"", fields[1]);
            Assert.Equal("NL", fields[7]);
            // Without a VAT number the field stays empty, not the country code alone.
            Assert.Equal("\"\"", fields[19]);
            // A second file with the .msk extension is expected beside the export.
            Assert.True(File.Exists(Path.ChangeExtension(path, ".msk")));
        }
    }
}
