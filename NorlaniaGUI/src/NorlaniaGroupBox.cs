/*
 * Container control that draws a caption in the top-left corner and reports the size of the area
 * below it. Sizes are scaled through the base class's DPI helpers. The designer attribute makes
 * the Windows Forms designer treat it as a parent that child controls can be dropped into.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;

namespace Norlania.GUI
{
    [Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(IDesigner))]
    public class NorlaniaGroupBox : IxmemexControl
    {
        /// <summary>
        /// Height of the caption strip, scaled in the constructor. A caption change repaints only
        /// this strip.
        /// </summary>
        private readonly int _captionHeight = 20;
        private readonly Brush _textBrush = Brushes.Black;
        private string _caption;
        private Font _captionFont;

        public NorlaniaGroupBox()
        {
            _captionFont = IxmemexFonts.GroupFont;
            _captionHeight = DpiAwareX(_captionHeight);
        }

        public NorlaniaGroupBox(string caption) : this()
        {
            Caption = caption;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawString(_caption, _captionFont, _textBrush, 2, 2);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Replaces the default group font with a bold copy of the new control font.
            _captionFont = new Font(Font, FontStyle.Bold);
        }

        [DefaultValue("Caption")]
        public string Caption
        {
            get { return _caption; }
            set
            {
                // Invalidating the strip and then calling Update repaints the caption at once,
                // instead of waiting for the next paint message.
                _caption = value;
                Invalidate(new Rectangle(0, 0, Width, _captionHeight));
                Update();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Invalidate();
        }
        /// <summary>
        /// Insets of the client area below the caption. At unscaled DPI, a box 200 pixels high
        /// gives InnerHeight 170.
        /// </summary>
        public int InnerTop
        {
            get { return DpiAwareY(25); }
        }
        public int InnerLeft
        {
            get { return DpiAwareX(5); }
        }
        public int InnerWidth
        {
            get { return Width - DpiAwareX(10); }
        }
        public int InnerHeight
        {
            get { return Height - DpiAwareX(30); }
        }
    }
}
