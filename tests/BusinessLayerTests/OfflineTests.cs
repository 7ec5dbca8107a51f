/*
 * Checks business-layer rules that run without a database: country and postcode lookups,
 * merge-field formatting, reading a fixed-width payment file, and merging Word templates into one
 * document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SolneTec.BusinessLayer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BusinessLayerTests
{
    /// <summary>
    /// Rules of the business layer that need no database.
    /// </summary>
    public class OfflineTests
    {
        [Fact]
        public void CountryLogic_FirstCommitsOwnTest()
        {
            // The first commit's MSTest method; a failed MSTest Assert throws and fails this test.
            new CountryLogicUnitTest().TestGetCountryCode();
        }

        [Fact]
        public void CountryLogic_FindsCodeInBracketsAndOtherWritings()
        {
            // The code in brackets decides the country, and Holland counts as the Netherlands.
            Assert.Equal("BE", CountryLogic.GetCountry("Belgium [BE]").Code);
            Assert.True(CountryLogic.IsNetherlands("Holland"));
        }

        [Fact]
        public void PostCodeReader_FindsTownAndReformatsDutchPostcode()
        {
            Assert.Equal("Amsterdam", PostCodeReader.Instance.GetCityName("Nederland", "1012 AB"));
            // A Dutch postcode paired with Belgium yields an empty town name.
            Assert.Equal(string.Empty, PostCodeReader.Instance.GetCityName("Belgie", "1012 AB"));
            // Lower-case letters are accepted and the formatted form comes back as four digits, a
            // space and the letters in upper case.
            Assert.True(PostCodeReader.Instance.IsValidPostcode("NL", "1234ab", out string format));
            Assert.Equal("1234 AB", format);
            // A four-digit German postcode is rejected.
            Assert.False(PostCodeReader.Instance.IsValidPostcode("DE", "1234", out format));
        }

        [Fact]
        public void DocxMergeField_EscapesThenFormats()
        {
            var field = new DocxMergeField { Format = "UPPER" };
            // A literal \t in a template becomes a tab (no form feed, which Word rejects).
            Assert.Equal("A\tB", field.FormatValue("a\\tb"));
            // Text made only of spaces formats to an empty string rather than to spaces.
            Assert.Equal(string.Empty, field.FormatValue("  "));
        }

        [Fact]
        public void ADFImporter_SkipsAShortLineAndKeepsTheOthers()
        {
            string path = Path.GetTempFileName();
            // The fields are fixed width: 165 characters first, then the date in 10, the invoice
            // number in 126, and a 16-digit zero-padded amount in cents, for 317 characters in
            // all.
            string line = "Betaling".PadRight(165) + "13122026".PadRight(10) + "2026.001".PadRight(126) + "12345".PadLeft(16, '0');
            // The four-character second line is too short for the fields and must be skipped
            // without dropping the first.
            File.WriteAllLines(path, new[] { line, "kort" });
            try
            {
                var rows = new SolneTec.BusinessLayer.Import.ADFImporter(path).Rows;
                Assert.Single(rows);
                Assert.Equal("2026.001", rows[0].PaymentInvoiceNumber);
                // The 16-digit amount 12345 is read as cents, giving 123.45.
                Assert.Equal(123.45m, rows[0].PaymentAmount);
                Assert.Equal(new DateTime(2026, 12, 13), rows[0].PaymentDate);
            }
            finally
            {
                File.Delete(path);
            }
        }

        private static MemoryStream Docx(string text)
        {
            var stream = new MemoryStream();
            using (var doc = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                var main = doc.AddMainDocumentPart();
                main.Document = new Document(new Body(new Paragraph(new Run(new Text(text))), new SectionProperties()));
            }
            // The document is written to the stream when it is disposed, so the rewind comes after
            // the using block.
            stream.Position = 0;
            return stream;
        }

        [Fact]
        public void CombineTemplates_AppendsBodiesWithoutNesting()
        {
            byte[] combined = ReportGenerator.CombineTemplates(new List<CombineTemplate>
            {
                new CombineTemplate("first.docx", Docx("first")),
                new CombineTemplate("second.docx", Docx("second")),
            });

            using (var doc = WordprocessingDocument.Open(new MemoryStream(combined), false))
            {
                Body body = doc.MainDocumentPart.Document.Body;
                // Both bodies' paragraphs appear in order in one body.
                Assert.Equal(new[] { "first", "second" }, body.Elements<Paragraph>().Select(p => p.InnerText).ToArray());
                // No Body element ends up nested inside the combined body.
                Assert.Empty(body.Descendants<Body>());
                // The section properties stay last in the body.
                Assert.IsType<SectionProperties>(body.LastChild);
            }
        }
    }
}
