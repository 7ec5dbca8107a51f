using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Norlania.Library.Printing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;

namespace InvoicingTests
{
    /// <summary>
    /// The text of a PDF page as PDFsharp writes it: hex glyph strings per font, mapped back through each
    /// font's ToUnicode table, one line per string that starts on the page, in reading order (from the top of
    /// the page down, then from left to right), so text drawn where it doesn't belong shows missing or out of order.
    /// </summary>
    internal static class PdfText
    {
        public static int PageCount(string file) => PdfReader.Open(file, PdfDocumentOpenMode.Import).PageCount;

        /// <summary>
        /// The text of each page of the document written by DocumentPdfGenerator.
        /// </summary>
        public static string[] Pages(PrintableDocument document, bool landscape = false)
        {
            string file = Path.Combine(Path.GetTempPath(), "invoicingtests-" + Guid.NewGuid().ToString("N") + ".pdf");
            new DocumentPdfGenerator { Documents = new[] { document }, OutputFile = file, Landscape = landscape }.GeneratePdfFile();
            try
            {
                return Pages(file);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// The text of each page of a PDF file.
        /// </summary>
        public static string[] Pages(string file) => PdfReader.Open(file, PdfDocumentOpenMode.Import).Pages.Cast<PdfPage>().Select(Text).ToArray();

        public static string Page(string file, int index) => Text(PdfReader.Open(file, PdfDocumentOpenMode.Import).Pages[index]);

        private static string Text(PdfPage page)
        {
            PdfDictionary fonts = page.Resources.Elements.GetDictionary("/Font");
            var maps = new Dictionary<string, Dictionary<int, int>>();
            foreach (string name in fonts.Elements.Keys)
            {
                var map = new Dictionary<int, int>();
                string cmap = Encoding.ASCII.GetString(fonts.Elements.GetDictionary(name).Elements.GetDictionary("/ToUnicode").Stream.UnfilteredValue);
                foreach (Match range in Regex.Matches(cmap, "<([0-9A-F]{4})><([0-9A-F]{4})><([0-9A-F]{4})>"))
                {
                    int from = Hex(range.Groups[1].Value), to = Hex(range.Groups[2].Value), unicode = Hex(range.Groups[3].Value);
                    for (int glyph = from; glyph <= to; glyph++)
                        map[glyph] = unicode + glyph - from;
                }
                maps[name] = map;
            }
            string content = string.Concat(page.Contents.Elements.Select(item => Encoding.ASCII.GetString(((PdfDictionary)((PdfReference)item).Value).Stream.UnfilteredValue)));
            var lines = new List<(double Y, double X, string Text)>();
            string font = null;
            double x = 0, y = 0;
            foreach (Match operation in Regex.Matches(content, @"(/\w+) [\d.]+ Tf|(-?[\d.]+) (-?[\d.]+) Td|<([0-9A-F\s]*)> Tj|\bBT\b"))
            {
                if (operation.Groups[1].Success)
                {
                    font = operation.Groups[1].Value;
                }
                else if (operation.Groups[2].Success)
                {
                    x += double.Parse(operation.Groups[2].Value, CultureInfo.InvariantCulture);
                    y += double.Parse(operation.Groups[3].Value, CultureInfo.InvariantCulture);
                }
                else if (operation.Groups[4].Success)
                {
                    string glyphs = Regex.Replace(operation.Groups[4].Value, @"\s", "");
                    var text = new StringBuilder();
                    for (int i = 0; i + 4 <= glyphs.Length; i += 4)
                        text.Append((char)maps[font][Hex(glyphs.Substring(i, 4))]);
                    lines.Add((y, x, text.ToString()));
                }
                else
                {
                    x = y = 0;
                }
            }
            return string.Concat(lines.Where(line => line.Y >= 0 && line.Y <= page.Height.Point && line.X >= 0 && line.X <= page.Width.Point)
                .OrderByDescending(line => line.Y).ThenBy(line => line.X).Select(line => line.Text + "\n"));
        }

        private static int Hex(string value) => int.Parse(value, System.Globalization.NumberStyles.HexNumber);
    }
}
