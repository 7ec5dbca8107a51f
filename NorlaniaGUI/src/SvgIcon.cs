/*
 * Wraps one parsed SVG document and rasterizes it at a given size and fill colour. Every draw
 * writes Width and Height, and for the colour overloads also Fill, onto the shared document before
 * calling Draw. These settings stay after the call, so an overload without a colour draws with the
 * fill set by the last colour call.
 */
using Svg;
using System.Drawing;
using System.IO;

namespace Norlania.GUI
{
    public class SvgIcon
    {
        private SvgDocument _svgDocument;

        /// <summary>
        /// Leaves _svgDocument null; it is used only by derived classes.
        /// </summary>
        protected SvgIcon()
        {
        }

        public SvgIcon(byte[] imageData)
        {
            // The stream is needed only while parsing; the SvgDocument that is kept does not
            // depend on it.
            using (var stream = new MemoryStream(imageData))
            {
                _svgDocument = SvgDocument.Open<SvgDocument>(stream);
            }
        }

        public Image GetImage()
        {
            return GetImage(1.0f);
        }

        public Image GetImage(Color color)
        {
            return GetImage(1.0f, color);
        }

        public Image GetImage(float emSize, Color color)
        {
            _svgDocument.Fill = new SvgColourServer(color);
            return GetImage(emSize);
        }

        public Image GetImageHighRes(Color color)
        {
            _svgDocument.Fill = new SvgColourServer(color);
            // A size of 100 percent, instead of a size in em units, gives the high-resolution
            // variant.
            return GetImage(new SvgUnit(SvgUnitType.Percentage, 100));
        }

        public Image GetImage(float emSize)
        {
            // The overloads without a size use 1.0 em.
            return GetImage(new SvgUnit(SvgUnitType.Em, emSize));
        }

        private Image GetImage(SvgUnit size)
        {
            _svgDocument.Width = size;
            _svgDocument.Height = size;

            return _svgDocument.Draw();
        }
    }
}
