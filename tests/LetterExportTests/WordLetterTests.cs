/*
 * Tests that ReportGenerator.GetWordReport fills a template's merge fields in the body and the
 * header from a name-to-value dictionary. It also puts an employee's stored signature into the
 * template's picture placeholder, and CombineTemplates joins filled letters into one valid
 * document. Templates come from Template, Fill writes each one to a file of its own and opens the
 * resulting letter read-only, and Values always adds the shared employee's id and a dossier
 * number. The employee is saved once per run in the MariaDB database that the collection fixture
 * connects to.
 */
using BusinessLayerTests;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Wordprocessing;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.VariableDefinitions;
using Xunit;
using static LetterExportTests.Template;

namespace LetterExportTests
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another and gives them a single shared
    /// SolneTecDatabase.
    /// </summary>
    [CollectionDefinition("database")]
    public class DatabaseCollection : ICollectionFixture<SolneTecDatabase>
    {
    }

    /// <summary>
    /// Word letters: ReportGenerator fills a template's merge fields, on MariaDB (the signature of the employee).
    /// </summary>
    [Collection("database")]
    public class WordLetterTests
    {
        /// <summary>
        /// Static because xUnit makes a new instance for every test; the first constructor call
        /// saves the employee and later ones reuse it.
        /// </summary>
        private static Employee _employee;

        public WordLetterTests(SolneTecDatabase db)
        {
            // Called for every test, before the employee or any other entity touches the database.
            db.Connect();
            if (_employee == null)
            {
                _employee = new Employee { FullName = "Mr. B. Brand", ShortName = "BB" };
                // As the employee window does: the stored signature is shown (none yet), then replaced.
                Assert.Equal(100, _employee.Signature.Width);
                // A 400-pixel-wide signature, the width the letter tests look for in the filled
                // documents.
                _employee.Signature = new System.Drawing.Bitmap(400, 100);
                _employee.Save();
            }
        }

        /// <summary>
        /// Arguments come in name, value pairs that are added after the two defaults, so a pair can
        /// overwrite either of them; an odd count throws on the last name's missing value.
        /// </summary>
        private static Dictionary<string, string> Values(params string[] nameValues)
        {
            var values = new Dictionary<string, string> { ["mw_id"] = _employee.Id.ToString(), ["dossier_nr"] = "2026-0042" };
            for (int i = 0; i < nameValues.Length; i += 2)
                values[nameValues[i]] = nameValues[i + 1];
            return values;
        }

        private static WordprocessingDocument Fill(string fileName, MemoryStream template, Dictionary<string, string> values)
        {
            // A fresh folder per call lets tests reuse a file name such as Memo.docx without
            // clashes.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, template.ToArray());
            MemoryStream letter = ReportGenerator.GetWordReport(path, values);
            // Removed straight after filling; the letter is read only from the returned in-memory
            // stream.
            Directory.Delete(Path.GetDirectoryName(path), true);
            return WordprocessingDocument.Open(letter, false);
        }


        /// <summary>
        /// The document is one the Open XML schema accepts (what Word needs to open it).
        /// </summary>
        private static void AssertValid(WordprocessingDocument doc)
        {
            // One line per validation error, with its XPath when the error has one; the joined
            // text becomes the failure message.
            string errors = string.Join("\n", new OpenXmlValidator().Validate(doc).Select(error => error.Description + " " + error.Path?.XPath));
            Assert.True(errors.Length == 0, errors);
        }

        [Fact]
        public void Signature_ClearedAndSetAgainIsKept()
        {
            var employee = new Employee { FullName = "Mr. D. Dekker", ShortName = "DD" };
            Assert.Equal(100, employee.Signature.Width);
            employee.Signature = new System.Drawing.Bitmap(400, 100);
            employee.Save();

            // Reloading by id makes the widths come from what was stored, not from the object in
            // memory.
            employee = new Employee(employee.Id);
            Assert.Equal(400, employee.Signature.Width);
            // Clearing and saving, then setting a new picture and saving again, must leave the new
            // 300-pixel picture stored.
            employee.Signature = null;
            employee.Save();
            employee.Signature = new System.Drawing.Bitmap(300, 100);
            employee.Save();
            Assert.Equal(300, new Employee(employee.Id).Signature.Width);
        }

        [Fact]
        public void Letter_FillsBodyAndHeaderFromTheVariablesWithTheSignature()
        {
            var client = new Client { Surname = "Jansen", FirstName = "Piet", Initials = "P.", StreetName = "Oudegracht", HouseNumber = "12", PostalCode = "3511 AB", City = "Utrecht" };
            client.Save();
            var matter = new Case { Name = "Jansen / Huurgeschil", Number = "2026-0042", EmployeeId = _employee.Id };
            matter.AddParty(client.Id, client, 1m, Norlania.Library.DataTypes.Trivalent.False, Role.RoleNumberClient);
            matter.Save();
            var clientVariables = new ClientVariables(client, null);
            var caseVariables = new DossierVariables(matter);
            var values = Values(
                "client_naam", clientVariables.GetValue("client.naam"),
                "client_plaats", clientVariables.GetValue("client.plaats"),
                "dossier_naam", caseVariables.GetValue("dossier.naam"),
                "dossier_nr", caseVariables.GetValue("dossier.nummer"));

            // The header field is written Dossier_Naam while the value's key is dossier_naam; the
            // header check below expects the case name, so matching ignores case.
            MemoryStream template = Docx(Simple(" MERGEFIELD Dossier_Naam "), true,
                Simple(" MERGEFIELD client_naam \\* Upper "),
                Complex(" MERGEFIELD client_plaats \\* MERGEFORMAT "),
                Line("Ons kenmerk:"), Complex(" MERGEFIELD dossier_nr "));

            using (WordprocessingDocument letter = Fill("Brief aan cliënt.docx", template, values))
            {
                Body body = letter.MainDocumentPart.Document.Body;
                // Five paragraphs: the two filled fields, the fixed line, the filled dossier
                // number and the signature paragraph, whose text is empty; the \* Upper switch
                // turns the client name to capitals.
                Assert.Equal(new[] { clientVariables.GetValue("client.naam").ToUpper(), "Utrecht", "Ons kenmerk:", "2026-0042", "" },
                             body.Elements<Paragraph>().Select(p => p.InnerText));
                // No field markup is left in the body, simple or complex: each filled field became
                // plain runs.
                Assert.Empty(body.Descendants<SimpleField>());
                Assert.Empty(body.Descendants<FieldChar>());
                // The complex field's value keeps the field's styling (bold).
                Assert.NotNull(body.Elements<Paragraph>().ElementAt(3).Elements<Run>().Single().RunProperties.Bold);
                Assert.Equal("Jansen / Huurgeschil", letter.MainDocumentPart.HeaderParts.Single().Header.InnerText);
                AssertValid(letter);

                // Custom document properties keyed by name, so the two expected ones can be looked
                // up.
                var properties = letter.CustomFilePropertiesPart.Properties.Elements<CustomDocumentProperty>().ToDictionary(p => p.Name.Value, p => p.InnerText);
                Assert.Equal("2026-0042", properties["MatterCode"]);
                Assert.Equal("Brief", properties["ContentType"]);

                // The placeholder shows the signature (400 x 100 px) at its own height.
                var picture = body.Descendants<DocumentFormat.OpenXml.Drawing.Pictures.Picture>().Single();
                // The placeholder's blip points at the image part that now holds the employee's
                // signature.
                var image = (ImagePart)letter.MainDocumentPart.GetPartById(picture.BlipFill.Blip.Embed);
                using (var bitmap = new System.Drawing.Bitmap(image.GetStream()))
                    Assert.Equal(400, bitmap.Width);
                // The placeholder is 1 cm high and the signature is 400 x 100 pixels, so at that
                // height it is 4 cm wide: 4 x 360000 EMUs.
                Assert.Equal(4 * 360000L, body.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent>().Single().Cx.Value);
            }
        }

        /// <summary>
        /// Word writes the \b (text before) and \f (text after) switches with their text in quotes; the
        /// letter gets the text, not the quotes. The \* switch sets the case.
        /// </summary>
        [Fact]
        public void FormatSwitches_SetTheCaseAndPutTheTextAroundTheValue()
        {
            MemoryStream template = Docx(null,
                Simple(" MERGEFIELD plaats \\* FirstCap \\b \"Te \" \\f \",\" "),
                Complex(" MERGEFIELD naam \\* Caps \\* MERGEFORMAT "),
                Simple(" MERGEFIELD onderwerp \\* Lower "));
            // The C# text holds a backslash followed by n, not a newline; \* Lower gives huur, a
            // break, then oudegracht 12.
            var values = Values("plaats", "utrecht", "naam", "piet van der berg", "onderwerp", "HUUR\\nOudegracht 12");

            using (WordprocessingDocument letter = Fill("Memo.docx", template, values))
            {
                Body body = letter.MainDocumentPart.Document.Body;
                // The first field comes out as three paragraphs (its before text, its value
                // capitalised by FirstCap and its after text), followed by the second field's
                // value in Caps.
                Assert.Equal(new[] { "Te", "Utrecht", ",", "Piet Van Der Berg" }, body.Elements<Paragraph>().Take(4).Select(p => p.InnerText));
                // A literal \n in the value is a line break.
                Run run = body.Elements<Paragraph>().Last().Elements<Run>().Single();
                Assert.Single(run.Elements<Break>());
                Assert.Equal("oudegracht 12", run.Elements<Text>().Last().Text);
            }
        }

        /// <summary>
        /// A field whose value is empty (null) is filled with nothing; a field the values don't know stays a field.
        /// </summary>
        [Fact]
        public void FieldWithoutValue_IsEmptiedAndAnUnknownFieldStays()
        {
            MemoryStream template = Docx(null, Complex(" MERGEFIELD uwkenmerk "), Simple(" MERGEFIELD onbekend "));
            // The value for uwkenmerk is null, and onbekend has no entry at all.
            var values = Values("uwkenmerk", null);

            using (WordprocessingDocument letter = Fill("Memo.docx", template, values))
            {
                Body body = letter.MainDocumentPart.Document.Body;
                // The emptied field leaves an empty paragraph; the unknown field keeps its «field»
                // result and its instruction.
                Assert.Equal(new[] { "", "«field»" }, body.Elements<Paragraph>().Select(p => p.InnerText));
                Assert.Equal(" MERGEFIELD onbekend ", body.Descendants<SimpleField>().Single().Instruction.Value);
            }
        }

        /// <summary>
        /// The template is let go after each letter, so a second letter from it can be made in the same run.
        /// </summary>
        [Fact]
        public void TwoLettersFromOneTemplate_AreEachFilled()
        {
            // Written once outside Fill, so both letters come from the same template file.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".docx");
            File.WriteAllBytes(path, Docx(null, Simple(" MERGEFIELD naam ")).ToArray());
            foreach (string name in new[] { "Jansen", "Visser" })
                using (var letter = WordprocessingDocument.Open(ReportGenerator.GetWordReport(path, Values("naam", name)), false))
                    Assert.Equal(name, letter.MainDocumentPart.Document.Body.InnerText);
            File.Delete(path);
        }

        /// <summary>
        /// Filled letters, each with its own header, joined into one document that the Open XML schema accepts;
        /// the signatures of the later ones show in the joined one.
        /// </summary>
        [Fact]
        public void CombinedLetters_AreOneValidDocument()
        {
            var letters = new List<CombineTemplate>();
            foreach (string name in new[] { "Jansen", "Visser", "Bakker" })
            {
                // Only the later letters are signed: their pictures point at image parts of their own package.
                MemoryStream template = Docx(Simple(" MERGEFIELD kop "), name != "Jansen", Simple(" MERGEFIELD naam "), Line("Met vriendelijke groet"));
                // Clone copies the filled letter into a stream of its own, so each CombineTemplate
                // holds a complete package, independent of the read-only document Fill opened.
                var letter = new MemoryStream();
                using (WordprocessingDocument filled = Fill("Brief.docx", template, Values("kop", "Kop " + name, "naam", name)))
                    filled.Clone(letter).Dispose();
                // Rewound so CombineTemplates reads each package from its start.
                letter.Position = 0;
                letters.Add(new CombineTemplate(name, letter));
            }

            byte[] combined = ReportGenerator.CombineTemplates(letters);

            using (var doc = WordprocessingDocument.Open(new MemoryStream(combined), false))
            {
                var blips = doc.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().ToList();
                // Two pictures, because only Visser and Bakker were signed; each blip must still
                // resolve to a 400-pixel signature inside the combined package.
                Assert.Equal(2, blips.Count);
                foreach (var blip in blips)
                    using (var signature = new System.Drawing.Bitmap(((ImagePart)doc.MainDocumentPart.GetPartById(blip.Embed)).GetStream()))
                        Assert.Equal(400, signature.Width);
                // Eight paragraphs: two for the unsigned Jansen letter, then three each for Visser
                // and Bakker, the third being the empty signature paragraph.
                Assert.Equal(new[] { "Jansen", "Met vriendelijke groet", "Visser", "Met vriendelijke groet", "", "Bakker", "Met vriendelijke groet", "" },
                             doc.MainDocumentPart.Document.Body.Elements<Paragraph>().Select(p => p.InnerText));
                // A later letter's own header survives as a header part of the combined document.
                Assert.Contains("Kop Visser", doc.MainDocumentPart.HeaderParts.Select(part => part.Header.InnerText));
                AssertValid(doc);
            }
        }
    }
}
