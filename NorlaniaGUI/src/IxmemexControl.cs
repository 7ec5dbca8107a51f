using System;
using System.Windows.Forms;

namespace Norlania.GUI
{
    /// <summary>
    /// Base control, the counterpart of IxmemexForm. Layout constants are 96-DPI pixel values that
    /// are scaled once in the constructor to the screen DPI.
    /// </summary>
    public class IxmemexControl : UserControl
    {
        protected readonly int _x5;
        protected readonly int _x10;
        protected readonly int _x15;
        protected readonly int _x20;
        protected readonly int _x50;
        protected readonly int _x100;
        protected readonly int _x200;
        protected readonly int _x300;
        protected readonly int _x500;
        protected readonly int _x600;

        protected readonly int _y5;
        protected readonly int _y10;
        protected readonly int _y20;
        protected readonly int _y25;
        protected readonly int _y50;

        /// <summary>
        /// Height of one row that holds a line of text, a check box or a link.
        /// </summary>
        protected readonly int _lineHeight;

        protected bool _initialized = false;

        private readonly float _dpiX = 96;
        private readonly float _dpiY = 96;

        public IxmemexControl()
        {
            // The DPI of the whole screen, the graphics of a null window handle.
            using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                _dpiX = graphics.DpiX;
                _dpiY = graphics.DpiY;
            }

            _x5 = DpiAwareX(5);
            _x10 = DpiAwareX(10);
            _x15 = DpiAwareX(15);
            _x20 = DpiAwareX(20);
            _x50 = DpiAwareX(50);
            _x100 = DpiAwareX(100);
            _x200 = DpiAwareX(200);
            _x300 = DpiAwareX(300);
            _x500 = DpiAwareX(500);
            _x600 = DpiAwareX(600);

            _y5 = DpiAwareY(5);
            _y10 = DpiAwareY(10);
            _y20 = DpiAwareY(20);
            _y25 = DpiAwareY(25);
            _y50 = DpiAwareY(50);

            _lineHeight = _y25;
        }

        /// <summary>
        /// Example: at 144 DPI, 100 becomes 150. The result is truncated, not rounded.
        /// </summary>
        public int DpiAwareX(int x)
        {
            return (int)(x * (_dpiX / 96.0f));
        }

        public int DpiAwareY(int y)
        {
            return (int)(y * (_dpiY / 96.0f));
        }
    }
}
