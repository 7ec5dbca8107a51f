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
            Assert.Equal("BE", CountryLogic.GetCountry("Belgium [BE]").Code);
            Assert.True(CountryLogic.IsNetherlands("Holland"));
        }

        [Fact]
        public void PostCodeReader_FindsTownAndReformatsDutchPostcode()
        {
            Assert.Equal("Amsterdam", PostCodeReader.Instance.GetCityName("Nederland", "1012 AB"));
            Assert.Equal(string.Empty, PostCodeReader.Instance.GetCityName("Belgie", "1012 AB"));
            Assert.True(PostCodeReader.Instance.IsValidPostcode("NL", "1234ab", out string format));
            Assert.Equal("1234 AB", format);
            Assert.False(PostCodeReader.Instance.IsValidPostcode("DE", "1234", out format));
        }

        [Fact]
        public void DocxMergeField_EscapesThenFormats()
        {
            var field = new DocxMergeField { Format = "UPPER" };
            // A literal \t in a template becomes a tab (no form feed, which Word rejects).
            Assert.Equal("A\tB", field.FormatValue("a\\tb"));
            Assert.Equal(string.Empty, field.FormatValue("  "));
        }

        private static MemoryStream Docx(string text)
        {
            var stream = new MemoryStream();
            using (var doc = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                var main = doc.AddMainDocumentPart();
                main.Document = new Document(new Body(new Paragraph(new Run(new Text(text))), new SectionProperties()));
            }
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
                Assert.Equal(new[] { "first", "second" }, body.Elements<Paragraph>().Select(p => p.InnerText).ToArray());
                Assert.Empty(body.Descendants<Body>());
                Assert.IsType<SectionProperties>(body.LastChild);
            }
        }
    }
}
