/*
 * Drives the activity abbreviation grid's PDF, print and copy actions on rows saved in the
 * database. Click reaches the grid's private event fields through reflection and raises them as a
 * button would. The print test calls the private GeneratePrintableDocument the same way and reads
 * the pages through PdfText. The copy test runs on an STA thread of its own, which connects to the
 * database itself.
 */
using BusinessLayerTests;
using DialogTests;
using InvoicingTests;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Ixmemex.GUI.GridControls;
using Norlania.GUI;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using Xunit;

namespace LetterExportTests
{
    /// <summary>
    /// A grid's buttons (PDF, print, copy) on its rows, here the activity abbreviations, on MariaDB.
    /// The Excel button is tested in DialogTests.
    /// </summary>
    [Collection("database")]
    public class GridExportTests
    {
        private readonly SolneTecDatabase _db;

        public GridExportTests(SolneTecDatabase db)
        {
            _db = db;
            db.Connect();
        }

        /// <summary>
        /// button must name a private instance field of NorlaniaGrid holding an
        /// EventHandler&lt;ExportEventArgs&gt;. With an unknown name, GetField returns null and
        /// GetValue throws. With no handler attached, clicked is null and the call throws.
        /// </summary>
        private static void Click(NorlaniaGrid grid, string button)
        {
            var clicked = (EventHandler<NorlaniaGrid.ExportEventArgs>)typeof(NorlaniaGrid)
                .GetField(button, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(grid);
            clicked(grid, new NorlaniaGrid.ExportEventArgs());
        }

        [Fact]
        public void PdfButton_WritesTheRowsToAPdf()
        {
            // The PDF export needs a PDF printer; without one the test stops here with this
            // message, not somewhere inside the export.
            Assert.True(PdfFacade.IsPdfPrinterInstalled, "No printer: start stubs/StandInPrinter/start.sh and export CUPS_SERVER.");
            Configuration.Instance.SetOfficeSetting("PdfGenerator", "1");
            // A name no other row has, to find in the PDF text.
            new ActivityAbbreviation { Code = "pdfz", Name = "Pleitnota opstellen", DefaultFactor = 1m }.Save();
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");

            using (var form = new Form())
            using (var grid = new ActivityAbbreviationGrid { Dock = DockStyle.Fill })
            using (new Ui(Ui.SaveAs(file), () => Ui.CloseMessageBox()))
            {
                form.Controls.Add(grid);
                form.Show();
                // The Ui object answers the save dialog with file, which is read after the using
                // blocks end.
                Click(grid, "ExportToPdfClicked");
            }

            // The pages are joined, so the name may be on any page.
            Assert.Contains("Pleitnota opstellen", string.Concat(PdfText.Pages(file)));
            File.Delete(file);
        }

        /// <summary>
        /// Rows that don't fit on one page go on over the next pages of the print (preview), each row once, in the
        /// PDF above each page's footer.
        /// </summary>
        [Fact]
        public void Print_SpreadsTheRowsOverPagesEachOnce()
        {
            // 70 rows, more than one landscape page holds, as the first assertion below checks.
            for (int i = 1; i <= 70; i++)
                new ActivityAbbreviation { Code = "p" + i.ToString("00"), Name = "Regel" + i.ToString("00"), DefaultFactor = 1m }.Save();

            using (var form = new Form())
            using (var grid = new ActivityAbbreviationGrid { Dock = DockStyle.Fill })
            {
                form.Controls.Add(grid);
                form.Show();
                // GeneratePrintableDocument is private to IxmemexGrid, so it is looked up by name
                // and invoked with a new ExportEventArgs, the argument the buttons pass.
                var document = (PrintableDocument)typeof(IxmemexGrid).GetMethod("GeneratePrintableDocument", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(grid, new object[] { new NorlaniaGrid.ExportEventArgs() });

                // Landscape is set for both the PDF and the print preview, so both lay out the
                // same page size and their page counts can be compared.
                string[] pages = PdfText.Pages(document, true);
                Assert.True(pages.Length > 1);
                Assert.Equal(pages.Length, new DocumentPrinter { Documents = new[] { document }, Landscape = true }.CreatePrintPreview(30).Count);
                // Sorting the Regel names found and comparing them with Regel01 to Regel70 catches
                // any row that is lost or printed twice.
                Assert.Equal(Enumerable.Range(1, 70).Select(i => "Regel" + i.ToString("00")),
                             Regex.Matches(string.Concat(pages), @"Regel\d\d").Cast<Match>().Select(match => match.Value).OrderBy(text => text));
                // PdfText orders each page from top to bottom, so "Pagina n van m" as the last
                // line means no row text is drawn below the footer.
                Assert.All(pages, page => Assert.Matches(@"\nPagina \d+ van \d+\n$", page));
            }
        }

        /// <summary>
        /// The copy button puts the rows on the clipboard as tab-separated quoted cells (quotes doubled), ready to paste
        /// into a spreadsheet. The clipboard needs a single-threaded apartment.
        /// </summary>
        [Fact]
        public void CopyButton_PutsTheRowsOnTheClipboard()
        {
            new ActivityAbbreviation { Code = "clp", Name = "Brief \"spoed\"", DefaultFactor = 2m }.Save();
            string text = null;
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    // Runs again on the new thread, before the grid loads its rows.
                    _db.Connect();
                    using (var form = new Form())
                    using (var grid = new ActivityAbbreviationGrid { Dock = DockStyle.Fill })
                    {
                        form.Controls.Add(grid);
                        form.Show();
                        grid.CopyToClipboard();
                        text = Clipboard.GetText();
                    }
                }
                catch (Exception ex)
                {
                    // Caught and checked after Join, because an exception on this thread would not
                    // fail the test.
                    error = ex;
                }
            });
            // Must be set before Start; the clipboard calls need it.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            Assert.Null(error);
            string line = text.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Single(row => row.StartsWith("\"clp\""));
            // Each cell is quoted and followed by a tab, so the line ends in a tab; the quotes in
            // the name are doubled and the factor is written as 2,00.
            Assert.Equal("\"clp\"\t\"Brief \"\"spoed\"\"\"\t\"2,00\"\t", line);
        }
    }
}
