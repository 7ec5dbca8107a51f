/*
 * Builds small .docx packages in memory for the letter tests. The body paragraphs hold merge
 * fields in Word's two forms, simple and complex, and a package can also get a default header, a
 * styles part and, when asked, a picture placeholder for the signature. Simple, Complex and Line
 * make paragraphs that are passed to Docx, which writes the whole package into a MemoryStream and
 * rewinds it for reading. Both field forms show the same «field» text as their result, so a field
 * left unfilled is easy to spot.
 */
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using Pic = DocumentFormat.OpenXml.Drawing.Pictures;
using Wp = DocumentFormat.OpenXml.Drawing.Wordprocessing;

namespace LetterExportTests
{
    /// <summary>
    /// Small Word templates made for the tests: merge fields as Word writes them.
    /// </summary>
    internal static class Template
    {
        /// <summary>A simple field: &lt;w:fldSimple w:instr="..."/&gt;.</summary>
        public static Paragraph Simple(string instruction) =>
            new Paragraph(new SimpleField(new Run(new Text("«field»"))) { Instruction = instruction });

        /// <summary>A complex field: begin, instruction, separate, shown result and end, each in a run of its own.</summary>
        public static Paragraph Complex(string instruction) =>
            new Paragraph(
                new Run(new FieldChar { FieldCharType = FieldCharValues.Begin }),
                new Run(new RunProperties(new Bold()), new FieldCode(instruction) { Space = SpaceProcessingModeValues.Preserve }),
                new Run(new FieldChar { FieldCharType = FieldCharValues.Separate }),
                new Run(new Text("«field»")),
                new Run(new FieldChar { FieldCharType = FieldCharValues.End }));

        /// <summary>
        /// A plain paragraph with no field, for fixed text that filling must leave as it is.
        /// </summary>
        public static Paragraph Line(string text) => new Paragraph(new Run(new Text(text)));

        /// <summary>
        /// A .docx with the given body paragraphs, a default header (if any), a styles part and, if asked, a
        /// placeholder picture for the signature.
        /// </summary>
        public static MemoryStream Docx(Paragraph header, params OpenXmlElement[] body) => Docx(header, false, body);

        public static MemoryStream Docx(Paragraph header, bool signature, params OpenXmlElement[] body)
        {
            // The stream is not disposed: disposing the WordprocessingDocument at the end of the
            // using block writes the package into it, and the caller reads it afterwards.
            var stream = new MemoryStream();
            using (var doc = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = doc.AddMainDocumentPart();
                // A single default paragraph style named Normal.
                main.AddNewPart<StyleDefinitionsPart>().Styles = new Styles(
                    new Style(new StyleName { Val = "Normal" }) { Type = StyleValues.Paragraph, StyleId = "Normal", Default = true });
                // Built here but appended after all body content, since the schema wants the
                // section properties as the body's last child.
                var sectionProperties = new SectionProperties();
                if (header != null)
                {
                    HeaderPart headerPart = main.AddNewPart<HeaderPart>();
                    headerPart.Header = new Header(header);
                    // The section properties reach the header part through its relationship id.
                    sectionProperties.Append(new HeaderReference { Type = HeaderFooterValues.Default, Id = main.GetIdOfPart(headerPart) });
                }
                // Width and height are in twentieths of a point.
                sectionProperties.Append(new PageSize { Width = 11906, Height = 16838 });
                main.Document = new Document(new Body(body));
                // The signature placeholder goes after the given paragraphs, so it is the letter's
                // last paragraph.
                if (signature)
                    main.Document.Body.Append(Picture(main, "mw_handtekening"));
                main.Document.Body.Append(sectionProperties);
            }
            // Rewind so readers start at the package's first byte.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// A paragraph with a 2 x 1 cm placeholder picture named <paramref name="name"/> (the signature's place).
        /// </summary>
        private static Paragraph Picture(MainDocumentPart main, string name)
        {
            ImagePart image = main.AddImagePart(ImagePartType.Png);
            using (var png = new MemoryStream())
            {
                // A real 2 x 1 pixel PNG, so code that decodes the image part gets a valid bitmap;
                // its 2:1 shape matches the placeholder's extents.
                new System.Drawing.Bitmap(2, 1).Save(png, System.Drawing.Imaging.ImageFormat.Png);
                png.Position = 0;
                image.FeedData(png);
            }
            // In EMUs, at 360000 to the centimetre: 720000 x 360000 is the 2 x 1 cm of the
            // placeholder.
            const long width = 720000, height = 360000;
            var picture = new Pic.Picture(
                new Pic.NonVisualPictureProperties(new Pic.NonVisualDrawingProperties { Id = 1U, Name = name }, new Pic.NonVisualPictureDrawingProperties()),
                new Pic.BlipFill(new A.Blip { Embed = main.GetIdOfPart(image) }, new A.Stretch(new A.FillRectangle())),
                new Pic.ShapeProperties(new A.Transform2D(new A.Offset { X = 0, Y = 0 }, new A.Extents { Cx = width, Cy = height }),
                                        new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle }));
            // The inline extent repeats the picture's own extents, so both sizes agree.
            var inline = new Wp.Inline(
                new Wp.Extent { Cx = width, Cy = height },
                new Wp.DocProperties { Id = 1U, Name = name },
                new A.Graphic(new A.GraphicData(picture) { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }));
            return new Paragraph(new Run(new Drawing(inline)));
        }
    }
}
