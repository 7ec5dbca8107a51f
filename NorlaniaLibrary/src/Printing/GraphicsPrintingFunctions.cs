/*
 * Implements the printing primitives directly on a System.Drawing Graphics. It takes the
 * resolution from that Graphics and passes lines, strings and measurements straight through to it.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Norlania.Library.Printing
{
	public class GraphicsPrintingFunctions : AbtractPrintingFunctions
	{
		private Graphics _graphics;

		/// <summary>
		/// This constructor is hidden, so an instance can only be made through the constructor that
		/// takes a Graphics.
		/// </summary>
		private GraphicsPrintingFunctions()
		{
		}
		public GraphicsPrintingFunctions(Graphics graphics)
		{
			_graphics = graphics;
		}

		public override float DpiX => _graphics.DpiX;
		public override float DpiY => _graphics.DpiY;


		public override void DrawImage(Image image, RectangleF rect)
		{
			// The image is copied pixel for pixel, with no blending and no smoothing when it is
			// scaled. The previous compositing and interpolation modes are restored afterwards, so
			// later drawing on the shared Graphics is unaffected.
			CompositingMode oldCompositingMode = _graphics.CompositingMode;
			InterpolationMode oldInterpolationMode = _graphics.InterpolationMode;
			_graphics.CompositingMode = CompositingMode.SourceCopy;
			_graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
			_graphics.DrawImage(image, rect);
			_graphics.CompositingMode = oldCompositingMode;
			_graphics.InterpolationMode = oldInterpolationMode;
		}
		public override void DrawLine(Pen pen, PointF pt1, PointF pt2)
		{
			_graphics.DrawLine(pen, pt1, pt2);
		}
		public override void DrawString(string s, Font font, SolidBrush brush, PointF point, StringFormat format)
		{
			_graphics.DrawString(s, font, brush, point, format);
		}
		public override void DrawString(string s, Font font, SolidBrush brush, RectangleF layoutRectangle, StringFormat format)
		{
			_graphics.DrawString(s, font, brush, layoutRectangle, format);
		}

		public override SizeF MeasureString(string text, Font font)
		{
			return _graphics.MeasureString(text, font);
		}
	}
}
