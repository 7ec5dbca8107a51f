/*
 * A title strip control: a label shows the caption and a bottom border panel carries the theme
 * color, with the strip's own background set to a much lighter tint of that color. Text and
 * ThemeColor read and write these child controls, so the constructor creates both children before
 * either property can be used.
 */
using System.Windows.Forms;
using System.Drawing;
using Norlania.GUI;

namespace Ixmemex.GUI.Controls
{
    public class HeadPanel: IxmemexControl
    {
        private Label _label;
        private Panel _bottomBorder;

        public HeadPanel()
        {
            InitializeLabel();
            InitializeBottomBorder();
        }

        private void InitializeLabel()
        {
            _label = new Label()
            {
                Top = _y5,
                Left = _x5,
                Font = IxmemexFonts.TitleFont,
                AutoSize = true,
                UseMnemonic = false
            };
            Controls.Add(_label);
        }

        private void InitializeBottomBorder()
        {
            _bottomBorder = new Panel()
            {
                Dock = DockStyle.Bottom,
                Height = _y5
            };
            Controls.Add(_bottomBorder);
        }

        public Color ThemeColor
        {
            get
            {
                return _bottomBorder.BackColor;
            }
            set
            {
                _bottomBorder.BackColor = value;
                // The strip background follows the border color as a very light tint, so a single
                // color sets both.
                BackColor = ControlPaint.LightLight(value);
            }
        }

        /// <summary>
        /// The caption is kept on the inner label, not on the control itself, so getting Text
        /// returns whatever the label shows.
        /// </summary>
        public override string Text
        {
            get
            {
                return _label.Text;
            }

            set
            {
                _label.Text = value;
            }
        }
    }
}
