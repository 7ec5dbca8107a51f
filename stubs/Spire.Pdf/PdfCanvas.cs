// Stand-in for Spire.PDF (not served): the drawing members (namespace Spire.Pdf.Graphics) that
// Norlania.Library's DocumentPdfGenerator and PdfCanvasPrintingFunctions call, written from those
// callers and handing on to PDFsharp 6's XGraphics. Coordinates are points, origin top left.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;

namespace Spire.Pdf.Graphics
{
	public class PdfCanvas
	{
		private readonly PdfPage _page;
		private XGraphics _graphics;

		internal PdfCanvas(PdfPage page)
		{
			_page = page;
		}

		internal XGraphics Graphics
		{
			get
			{
				if (_graphics == null)
				{
					_graphics = XGraphics.FromPdfPage(_page, XGraphicsPdfPageOptions.Append);
				}
				return _graphics;
			}
		}

		internal void TranslateOrigin(float dx, float dy)
		{
			if (dx != 0f || dy != 0f)
			{
				Graphics.TranslateTransform(dx, dy);
			}
		}

		internal void Close()
		{
			if (_graphics != null)
			{
				_graphics.Dispose();
				_graphics = null;
			}
		}

		public PdfGraphicsState Save()
		{
			return new PdfGraphicsState(Graphics.Save());
		}

		public void Restore(PdfGraphicsState state)
		{
			Graphics.Restore(state.State);
		}

		public void DrawTemplate(PdfTemplate template, PointF location)
		{
			XForm form = template.Form;
			Graphics.DrawImage(form, location.X, location.Y, form.PointWidth, form.PointHeight);
		}

		public void DrawImage(PdfImage image, RectangleF rectangle)
		{
			Graphics.DrawImage(image.Image, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
		}

		public void DrawLine(PdfPen pen, PointF point1, PointF point2)
		{
			Graphics.DrawLine(pen.ToXPen(), point1.X, point1.Y, point2.X, point2.Y);
		}

		/// <summary>One line of text whose top lies at the point; the alignment places it left of,
		/// around or right of the point's x.</summary>
		public void DrawString(string s, PdfTrueTypeFont font, PdfSolidBrush brush, PointF point, PdfStringFormat format)
		{
			XStringFormat xformat = new XStringFormat();
			xformat.Alignment = ToStringAlignment(format);
			xformat.LineAlignment = XLineAlignment.Near;
			Graphics.DrawString(s ?? string.Empty, font.Font, brush.ToXBrush(), new XRect(point.X, point.Y, 0, 0), xformat);
		}

		/// <summary>Text wrapped at words within the rectangle's width, from its top, cut off at its
		/// bottom, and aligned within it.</summary>
		public void DrawString(string s, PdfTrueTypeFont font, PdfSolidBrush brush, RectangleF layoutRectangle, PdfStringFormat format)
		{
			XTextFormatter formatter = new XTextFormatter(Graphics);
			formatter.Alignment = ToParagraphAlignment(format);
			formatter.DrawString(s ?? string.Empty, font.Font, brush.ToXBrush(),
				new XRect(layoutRectangle.X, layoutRectangle.Y, layoutRectangle.Width, layoutRectangle.Height), XStringFormats.TopLeft);
		}

		private static XStringAlignment ToStringAlignment(PdfStringFormat format)
		{
			switch (format == null ? PdfTextAlignment.Left : format.Alignment)
			{
				case PdfTextAlignment.Center:
					return XStringAlignment.Center;
				case PdfTextAlignment.Right:
					return XStringAlignment.Far;
				default:
					return XStringAlignment.Near;
			}
		}

		private static XParagraphAlignment ToParagraphAlignment(PdfStringFormat format)
		{
			switch (format == null ? PdfTextAlignment.Left : format.Alignment)
			{
				case PdfTextAlignment.Center:
					return XParagraphAlignment.Center;
				case PdfTextAlignment.Right:
					return XParagraphAlignment.Right;
				default:
					return XParagraphAlignment.Left;
			}
		}
	}

	public class PdfGraphicsState
	{
		internal XGraphicsState State { get; }

		internal PdfGraphicsState(XGraphicsState state)
		{
			State = state;
		}
	}

	/// <summary>A page of another PDF document, drawn as a whole (a background).</summary>
	public class PdfTemplate
	{
		internal XForm Form { get; }

		internal PdfTemplate(XForm form)
		{
			Form = form;
		}
	}

	public class PdfImage
	{
		internal XImage Image { get; }

		private PdfImage(XImage image)
		{
			Image = image;
		}

		/// <summary>JPEG images are taken over as they are; all others go in as PNG.</summary>
		public static PdfImage FromImage(Image image)
		{
			MemoryStream stream = new MemoryStream();
			ImageFormat format = image.RawFormat.Equals(ImageFormat.Jpeg) ? ImageFormat.Jpeg : ImageFormat.Png;
			image.Save(stream, format);
			stream.Position = 0;
			return new PdfImage(XImage.FromStream(stream));
		}
	}

	public struct PdfRGBColor
	{
		private readonly Color _color;

		public PdfRGBColor(Color color)
		{
			_color = color;
		}

		internal XColor ToXColor()
		{
			return XColor.FromArgb(_color.A, _color.R, _color.G, _color.B);
		}

		public static implicit operator PdfRGBColor(Color color)
		{
			return new PdfRGBColor(color);
		}
	}

	public class PdfPen
	{
		private readonly PdfRGBColor _color;
		private readonly float _width;

		public PdfPen(PdfRGBColor color, float width)
		{
			_color = color;
			_width = width;
		}

		internal XPen ToXPen()
		{
			return new XPen(_color.ToXColor(), _width);
		}
	}

	public class PdfSolidBrush
	{
		private readonly PdfRGBColor _color;

		public PdfSolidBrush(PdfRGBColor color)
		{
			_color = color;
		}

		internal XBrush ToXBrush()
		{
			return new XSolidBrush(_color.ToXColor());
		}
	}

	public enum PdfTextAlignment
	{
		Left,
		Center,
		Right
	}

	public class PdfStringFormat
	{
		public PdfTextAlignment Alignment { get; set; }

		public PdfStringFormat(PdfTextAlignment alignment)
		{
			Alignment = alignment;
		}
	}

	/// <summary>A TrueType font made from a System.Drawing font (family, style, size), with Unicode text, so
	/// accented letters and the euro sign come through. Norlania.Library lays its pages out with System.Drawing
	/// on a 100 dpi bitmap (PrintableObject), taking what it measures as pixels of 1/100 inch; the font is
	/// measured and sized here the same way, so text wraps and lines run in the PDF as in that layout and its
	/// preview. (Under Mono, libgdiplus sizes a font at 96 dpi whatever the bitmap's resolution, so there a
	/// 10 pt font is laid out, and drawn here, at 9.6 pt.)</summary>
	public class PdfTrueTypeFont
	{
		private static readonly System.Drawing.Graphics _layout = CreateLayoutGraphics();
		private readonly Font _font;

		internal XFont Font { get; }

		public PdfTrueTypeFont(Font font, bool embed)
		{
			SystemFontResolver.Register();
			_font = font;
			XFontStyleEx style = XFontStyleEx.Regular;
			if (font.Bold) style |= XFontStyleEx.Bold;
			if (font.Italic) style |= XFontStyleEx.Italic;
			if (font.Underline) style |= XFontStyleEx.Underline;
			if (font.Strikeout) style |= XFontStyleEx.Strikeout;
			float emSize;
			lock (_layout)
			{
				emSize = font.GetHeight(_layout) * font.FontFamily.GetEmHeight(font.Style) / font.FontFamily.GetLineSpacing(font.Style);
			}
			// PDFsharp always embeds (a subset of) a TrueType font, so embed needs no handling.
			XPdfFontOptions options = new XPdfFontOptions(PdfFontEncoding.Unicode);
			Font = new XFont(font.FontFamily.Name, emSize * 72f / _layout.DpiY, style, options);
		}

		/// <summary>Width and line height of the text on one line, in points.</summary>
		public SizeF MeasureString(string text)
		{
			lock (_layout)
			{
				SizeF size = _layout.MeasureString(text ?? string.Empty, _font);
				return new SizeF(size.Width * 72f / _layout.DpiX, size.Height * 72f / _layout.DpiY);
			}
		}

		private static System.Drawing.Graphics CreateLayoutGraphics()
		{
			Bitmap bitmap = new Bitmap(100, 100);
			bitmap.SetResolution(100f, 100f);
			return System.Drawing.Graphics.FromImage(bitmap);
		}
	}

	public class PdfMargins
	{
		internal float Left { get; }
		internal float Top { get; }

		public PdfMargins(float margin)
		{
			Left = Top = margin;
		}
	}
}
