/*
 * Named colours for confirm, cancel and background styling. Each property is evaluated on every
 * read, and the dark variants are computed from the light ones with ControlPaint.Dark.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Norlania.GUI
{
    public static class NorlaniaColors
    {
        public static Color OkGreen => Color.LightGreen;
        
        public static Color CancelRed => Color.FromArgb(255, 192, 192);
        
        public static Color BackgroundColor => Color.White;

        public static Color OkDarkGreen => ControlPaint.Dark(OkGreen);

        public static Color CancelDarkRed => ControlPaint.Dark(CancelRed);
    }
}
