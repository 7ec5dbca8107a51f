/*
 * Defines a drawing surface that printable objects can use without knowing the target. Subclasses
 * supply the image, line and string primitives and the device resolution, and the convenience
 * overloads here all pass through to those primitives. It also converts centimetres to device
 * pixels and back using DpiX and DpiY, so layout can be given in centimetres and drawn at whatever
 * resolution the subclass reports.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Image = System.Drawing.Image;

namespace Norlania.Library.Printing
{
	public abstract class AbtractPrintingFunctions : IPrintingFunctions
	{
		#region Drawing methods

		public abstract void DrawImage(Image image, RectangleF rect);
		public abstract void DrawLine(Pen pen, PointF pt1, PointF pt2);
		public abstract void DrawString(string s, Font font, SolidBrush brush, PointF point, StringFormat format);
		public abstract void DrawString(string s, Font font, SolidBrush brush, RectangleF layoutRectangle, StringFormat format);

		public abstract SizeF MeasureString(string text, Font font);

		#region Drawing methods with overloads
		public void DrawLine(Pen pen, int x1, int y1, int x2, int y2)
		{
			DrawLine(pen, new PointF(x1, y1), new PointF(x2, y2));
		}
		public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
		{
			DrawLine(pen, new PointF(x1, y1), new PointF(x2, y2));
		}
		public void DrawLine(Pen pen, Point pt1, Point pt2)
		{
			DrawLine(pen, (PointF)pt1, (PointF)pt2);
		}

		public void DrawString(string s, Font font, SolidBrush brush, float x, float y, StringFormat format)
		{
			DrawString(s, font, brush, new PointF(x, y), format);
		}

		/// <summary>
		/// Overloads without a format pass a fresh StringFormat when drawing at a point but
		/// StringFormat.GenericDefault when drawing into a rectangle, so the two paths can lay text
		/// out differently.
		/// </summary>
		public void DrawString(string s, Font font, SolidBrush brush, float x, float y)
		{
			DrawString(s, font, brush, new PointF(x, y), new StringFormat());
		}
		public void DrawString(string s, Font font, SolidBrush brush, PointF point)
		{
			DrawString(s, font, brush, point, new StringFormat());
		}
		public void DrawString(string s, Font font, SolidBrush brush, RectangleF layoutRectangle)
		{
			DrawString(s, font, brush, layoutRectangle, StringFormat.GenericDefault);
		}
		#endregion Drawing methods with overloads
		#endregion Drawing methods

		#region Resolution conversion methods
		public abstract float DpiX { get; }
		public abstract float DpiY { get; }
		private const float _cmPerInch = 2.54f;

		public PointF PxpFromCmp(PointF cmp)
		{
			return new PointF(
				PxxFromCmx(cmp.X),
				PxyFromCmy(cmp.Y));
		}
		public SizeF PxsFromCms(SizeF cms)
		{
			return new SizeF(
				PxxFromCmx(cms.Width),
				PxyFromCmy(cms.Height));
		}
		public RectangleF PxrFromCmr(RectangleF cmr)
		{
			return new RectangleF(
				PxxFromCmx(cmr.X), PxyFromCmy(cmr.Y),
				PxxFromCmx(cmr.Width), PxyFromCmy(cmr.Height));
		}

		/// <summary>
		/// Pixels are centimetres times dpi divided by 2.54, so 2.54 cm at 300 dpi gives 300 px and
		/// 1 cm at 96 dpi gives about 37.8 px.
		/// </summary>
		public float PxxFromCmx(float cmx)
		{
			return cmx * DpiX / _cmPerInch;
		}
		public float PxyFromCmy(float cmy)
		{
			return cmy * DpiY / _cmPerInch;
		}
		/// <summary>
		/// This reverses PxxFromCmx, so 300 px at 300 dpi returns 2.54 cm.
		/// </summary>
		public float CmxFromPxx(float pxx)
		{
			return (pxx / (DpiX / _cmPerInch));
		}
		public float CmyFromPxy(float pxy)
		{
			return (pxy / (DpiY / _cmPerInch));
		}
		#endregion Resolution conversion methods
	}
}
