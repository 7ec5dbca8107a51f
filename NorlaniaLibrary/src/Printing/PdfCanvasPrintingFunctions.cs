/*
 * Implements the printing functions on a Spire.Pdf canvas so printable objects can draw into a PDF
 * page. Each call converts its System.Drawing arguments (fonts, brushes, pens, images and string
 * formats) into the PDF library's types and passes them to the canvas given at construction.
 */
namespace Norlania.Library.Printing
{
    using System.Drawing;

    using Spire.Pdf.Graphics;

    class PdfCanvasPrintingFunctions : AbtractPrintingFunctions
    {
        /// <summary>
        /// Canvas that every drawing call writes to; only the public constructor sets it.
        /// </summary>
        private PdfCanvas _canvas;

        /// <summary>
        /// Private, so code outside the class has to supply a canvas.
        /// </summary>
        private PdfCanvasPrintingFunctions() { }

        public PdfCanvasPrintingFunctions(PdfCanvas canvas)
        {
            this._canvas = canvas;
        }

        #region Abstract Class Members

        /// <summary>
        /// Both axes report 72, the PDF point unit, rather than a device resolution.
        /// </summary>
        public override float DpiX
        {
            get { return 72f; }
        }

        public override float DpiY
        {
            // 72 "points" per inch
            get { return 72f; }
        }

        public override void DrawImage(Image image, RectangleF rect)
        {
            // The image is wrapped anew on every call; nothing is cached between calls.
            var pdfImage = PdfImage.FromImage(image);
            this._canvas.DrawImage(pdfImage, rect);
        }

        public override void DrawLine(Pen pen, PointF pt1, PointF pt2)
        {
            // Only the pen's colour and width carry over; dash style and line caps are not passed
            // on.
            var pdfPen = new PdfPen((PdfRGBColor)pen.Color, pen.Width);
            this._canvas.DrawLine(pdfPen, pt1, pt2);
        }

        public override void DrawString(string s, Font font, System.Drawing.SolidBrush brush, PointF point, System.Drawing.StringFormat format)
        {
            // A PDF font is built from the System.Drawing font on every call.
            var font1 = new PdfTrueTypeFont(font, true);
            var brush1 = new PdfSolidBrush(new PdfRGBColor(brush.Color));
            var pformat = this.DrawingStringFormatToPdfStringFormat(format);
            this._canvas.DrawString(s, font1, brush1, point, pformat);
        }

        public override void DrawString(string s, Font font, SolidBrush brush, RectangleF layoutRectangle, StringFormat format)
        {
            var font1 = new PdfTrueTypeFont(font, true);
            var brush1 = new PdfSolidBrush(new PdfRGBColor(brush.Color));
            var pformat = this.DrawingStringFormatToPdfStringFormat(format);
            this._canvas.DrawString(s, font1, brush1, layoutRectangle, pformat);
        }

        /// <summary>
        /// Measures with the same font conversion DrawString uses, so measured sizes match what is
        /// drawn.
        /// </summary>
        public override SizeF MeasureString(string text, Font font)
        {
            var font1 = new PdfTrueTypeFont(font, true);
            return font1.MeasureString(text);
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// A null format gives left alignment; only horizontal alignment carries over, not line
        /// alignment or format flags.
        /// </summary>
        private PdfStringFormat DrawingStringFormatToPdfStringFormat(StringFormat format)
        {
            return new PdfStringFormat(format == null ? PdfTextAlignment.Left : this.DrawingStringAlignmentToPdfTextAlignment(format.Alignment));
        }

        /// <summary>
        /// Near maps to Left, Center to Center and Far to Right; any other value falls back to
        /// Left.
        /// </summary>
        private PdfTextAlignment DrawingStringAlignmentToPdfTextAlignment(StringAlignment alignment)
        {
            switch (alignment)
            {
                case StringAlignment.Near:
                    return PdfTextAlignment.Left;
                case StringAlignment.Center:
                    return PdfTextAlignment.Center;
                case StringAlignment.Far:
                    return PdfTextAlignment.Right;
                default:
                    return PdfTextAlignment.Left;
            }
        }
        #endregion
    }
}
