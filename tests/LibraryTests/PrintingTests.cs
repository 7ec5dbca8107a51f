/*
 * Generates a two-page letter from an XML template and a test body, then prints it to bitmaps and
 * to a PDF and checks the page counts and contents. LetterBody supplies the "t." variables from a
 * dictionary and one text per page, and stops after the number of pages the template's body
 * properties give. The remaining facts test single printable parts on their own: an image, a
 * conditional line and a table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Norlania.Library.Printing;
using Xunit;

namespace LibraryTests
{
    /// <summary>
    /// A letter body: the number of pages comes from the template's body, the "t." variables from
    /// a dictionary.
    /// </summary>
    internal class LetterBody : DocumentBody
    {
        /// <summary>
        /// Answers every variable name under the "t" prefix from the dictionary; a missing name
        /// gives an empty string, which makes an "if" condition on it fail.
        /// </summary>
        private class Variables : IPrintingVariableDefinition
        {
            public Dictionary<string, string> Values = new Dictionary<string, string>();
            public string Prefix => "t";
            public string GetValue(string variableName) => Values.TryGetValue(variableName, out string value) ? value : string.Empty;
        }

        private readonly Variables _variables = new Variables();
        private int _pages;
        private int _page;

        public LetterBody(Dictionary<string, string> values)
        {
            _variables.Values = values;
            // The definition has to be registered before the document is generated, or "t."
            // variables in the template stay unresolved.
            AddVariableDefinition(_variables);
        }

        public override Guid SourceId { get; } = Guid.NewGuid();

        public override void BeforePrint(Dictionary<string, string> bodyProperties)
        {
            // The page count comes from the template's body properties, and resetting the page
            // number lets the same body be printed again.
            _pages = int.Parse(bodyProperties["pages"]);
            _page = 0;
        }

        /// <summary>
        /// Called once per page; it returns true while more pages follow. With pages = 2, the first
        /// call sets page 1 and returns true, and the second sets page 2 and returns false, giving
        /// the two pages asserted below.
        /// </summary>
        public override bool CreatePageContent(out ICollection<PrintableObject> result)
        {
            _page++;
            result = new List<PrintableObject>
            {
                new PrintableText { CmxLeft = 2, CmyTop = CmyPageHeadHeight + 1, Text = "Tekst van pagina " + _page }
            };
            return _page < _pages;
        }
    }

    public class PrintingTests
    {
        /// <summary>
        /// The letter template is read from the Data folder beside the test assembly.
        /// </summary>
        private static readonly string _letterFile = Path.Combine(Path.GetDirectoryName(typeof(PrintingTests).Assembly.Location), "Data", "letter.xml");

        private static PrintableDocument GenerateLetter(string reference)
        {
            var values = new Dictionary<string, string> { { "t.client", "Jansen" }, { "t.reference", reference } };
            var template = new DocumentTemplate(_letterFile);
            var generator = new DocumentGenerator { Template = template, TemplateBody = new LetterBody(values) };
            return generator.GenerateDocument(null);
        }

        [Fact]
        public void TemplateAndBodyGiveADocumentThatPrintsToPreviewAndPdf()
        {
            PrintableDocument document = GenerateLetter("2024-001");
            Assert.Equal(2, document.PageCount);
            // Page 1: report head (2 texts, line), body text, page foot; the reference text is
            // there because its "if" variable has a value.
            Assert.Equal(5, document.Pages.First().Objects.Count);
            // With an empty reference the "if" of the reference text fails, so page 1 has four
            // objects instead of five.
            Assert.Equal(4, GenerateLetter("").Pages.First().Objects.Count);

            IList<BitmapInMemory> preview = new DocumentPrinter { Documents = new[] { document } }.CreatePrintPreview(40);
            // The preview holds one bitmap per page.
            Assert.Equal(2, preview.Count);
            using (Bitmap page = preview[0].GetBitmap())
            {
                bool hasInk = false;
                // Every second pixel in both directions is sampled; any pixel darker than half
                // brightness counts as ink, so a blank first page fails.
                for (int x = 0; x < page.Width && !hasInk; x += 2)
                    for (int y = 0; y < page.Height && !hasInk; y += 2)
                        hasInk = page.GetPixel(x, y).GetBrightness() < 0.5f;
                Assert.True(hasInk);
            }

            string pdf = Path.Combine(Path.GetTempPath(), "librarytests-" + Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                new DocumentPdfGenerator { Documents = new[] { document }, OutputFile = pdf }.GeneratePdfFile();
                string content = File.ReadAllText(pdf);
                Assert.StartsWith("%PDF", content);
                // Page objects are counted in the raw PDF text, one per printed page.
                Assert.Equal(2, Regex.Matches(content, @"/Type\s*/Page\b").Count);
            }
            finally
            {
                File.Delete(pdf);
            }
        }

        [Fact]
        public void DocumentWithoutPagesIsSkippedAndTheDocumentsAfterItArePreviewed()
        {
            var documents = new[] { GenerateLetter("2024-001"), new PrintableDocument(), GenerateLetter("2024-002") };
            IList<BitmapInMemory> preview = new DocumentPrinter { Documents = documents }.CreatePrintPreview(20);
            // The document without pages adds no bitmap: 2 + 0 + 2 pages give four, and the last
            // one is the second page of the third document.
            Assert.Equal(4, preview.Count);
            Assert.Equal(documents[2].SourceId, preview[3].Id);
        }

        [Fact]
        public void DocumentsFromAnIteratorBlockArePreviewed()
        {
            // The documents come from a local iterator, so they are produced only when the printer
            // enumerates them.
            IEnumerable<PrintableDocument> Letters() { yield return GenerateLetter("2024-001"); }
            Assert.Equal(2, new DocumentPrinter { Documents = Letters() }.CreatePrintPreview(20).Count);
        }

        [Fact]
        public void ImageBesideTheTemplateReservesTheHeightItDraws()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<image source=\"logo.png\" scale=\"0.1\" top=\"1\" left=\"1\" />");
            // The template path is passed so the image source is found beside the template.
            var image = new PrintableImage(xml.DocumentElement, _letterFile);
            // logo.png is 20 pixels high; at scale 0.1 Print draws it 2 cm high.
            Assert.Equal(2f, image.CmyCalculateHeight(null, new LetterBody(new Dictionary<string, string>())), 3);
        }

        [Fact]
        public void LineWhoseConditionFailsIsLeftOut()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<line top=\"3\" left=\"2\" width=\"17\" if=\"[%t.reference%]\" />");
            // Without a value for the reference the condition fails and SubstituteVariables
            // returns false; its out result is not needed.
            Assert.False(new PrintableLine(xml.DocumentElement).SubstituteVariables(new LetterBody(new Dictionary<string, string>()), out _));
        }

        [Fact]
        public void MeasuringARowOnAFullTableKeepsItsRows()
        {
            var table = new PrintableTable();
            table.AddColumn(5);
            for (int i = 0; i < 200; i++)
                table.AddRow(new[] { "Regel " + i });
            // Measuring a row without inserting it must not change the 200 rows the table already
            // holds.
            table.CmyCalculateRowHeightWithoutInsert(null, null, new[] { "Nog een regel" });
            Assert.Equal(200, table.RowCount);
        }
    }
}
