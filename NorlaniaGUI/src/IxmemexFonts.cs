/*
 * Shared static fonts in one face that forms and controls assign instead of building their own.
 * The bold variants are derived from the plain fonts.
 */
using System.Drawing;

namespace Norlania.GUI
{
    public static class IxmemexFonts
    {
        private const string _fontName = "Segoe UI";

        public static Font ButtonFont = new Font(_fontName, 10);

        public static Font NormalFont = new Font(_fontName, 9);

        /// <summary>
        /// Derived from NormalFont, so it keeps that font's face and 9-point size and only adds
        /// bold.
        /// </summary>
        public static Font BoldFont = new Font(NormalFont, FontStyle.Bold);

        public static Font TabFont = new Font(_fontName, 10);

        public static Font SelectedTabFont = new Font(TabFont, FontStyle.Bold);

        public static Font GroupFont = new Font(_fontName, 10, FontStyle.Bold);

        public static Font TitleFont = new Font(_fontName, 18);
    }
}
