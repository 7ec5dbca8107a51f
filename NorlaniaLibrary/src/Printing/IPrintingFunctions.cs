/*
 * Declares the drawing and measuring members a print target offers, so report layout code can draw
 * on a screen, a printer or a PDF alike. The conversion members turn centimetre values into
 * device-pixel values and back, either one axis at a time or as whole points, sizes and
 * rectangles.
 */
using System.Drawing;

namespace Norlania.Library.Printing
{
	/// <summary>
	/// A drawing target (screen, printer or PDF) with conversions between centimetres and device
	/// pixels. See AbtractPrintingFunctions.
	/// </summary>
	public interface IPrintingFunctions
	{
		/// <summary>
		/// Resolution is given per axis, so horizontal values belong with the x members and
		/// vertical values with the y members; mixing them skews output when the two differ.
		/// </summary>
		float DpiX { get; }
		float DpiY { get; }

		void DrawImage(Image image, RectangleF rect);
		void DrawLine(Pen pen, PointF pt1, PointF pt2);
		void DrawLine(Pen pen, int x1, int y1, int x2, int y2);
		void DrawLine(Pen pen, float x1, float y1, float x2, float y2);
		void DrawLine(Pen pen, Point pt1, Point pt2);
		void DrawString(string s, Font font, SolidBrush brush, PointF point, StringFormat format);
		void DrawString(string s, Font font, SolidBrush brush, RectangleF layoutRectangle, StringFormat format);
		void DrawString(string s, Font font, SolidBrush brush, float x, float y, StringFormat format);
		void DrawString(string s, Font font, SolidBrush brush, float x, float y);
		void DrawString(string s, Font font, SolidBrush brush, PointF point);
		void DrawString(string s, Font font, SolidBrush brush, RectangleF layoutRectangle);
		SizeF MeasureString(string text, Font font);

		PointF PxpFromCmp(PointF cmp);
		SizeF PxsFromCms(SizeF cms);
		RectangleF PxrFromCmr(RectangleF cmr);
		float PxxFromCmx(float cmx);
		float PxyFromCmy(float cmy);
		float CmxFromPxx(float pxx);
		float CmyFromPxy(float pxy);
	}
}
