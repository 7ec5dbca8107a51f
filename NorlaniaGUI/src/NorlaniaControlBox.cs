/*
 * A group box that stacks labels and other controls vertically at a running top offset. Each
 * control is placed at the box's width minus 10, and each label gets the height its wrapped text
 * needs. Clear empties the box and resets the offset to 2 * _x15. The bold and underline fonts are
 * built from the box's font in OnCreateControl, so they exist only after the control has been
 * created.
 */
using System.Collections.Generic;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using Norlania.Library;

namespace Norlania.GUI
{
    public class NorlaniaControlBox: NorlaniaGroupBox
    {
        private System.Collections.Generic.List<Control> _controls = new System.Collections.Generic.List<Control>();

        private Font _fontBold;
        private Font _fontUnderline;

        public NorlaniaControlBox()
        {
            Clear();
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            _fontBold = new Font(this.Font, FontStyle.Bold);
            _fontUnderline = new Font(this.Font, FontStyle.Underline);
        }

        private int _top;

        public void Clear()
        {
            _controls.Clear();
            Controls.Clear();
            // The constructor also calls Clear, so the first control starts at this offset.
            _top = 2 * _x15;
        }

        public void AddLabel(string text)
        {
            Label l = new Label();
            l.UseMnemonic = false; // avoid shortcuts

            l.Text = text;
            AddControl(l);
        }

        public void AddBoldLabel(string text)
        {
            Label label = new Label();
            label.UseMnemonic = false;
            label.Text = text;
            label.Font = _fontBold;
            AddControl(label);
        }

        public void AddUnderlineLabel(string text)
        {
            Label label = new Label();
            label.UseMnemonic = false;
            label.Text = text;
            label.Font = _fontUnderline;
            AddControl(label);
        }

        public void AddControl(Control control)
        {
            if (control is Label label)
            {
                // AutoSize is turned off so the label keeps the width set below, and its height
                // can be set from the measured text.
                label.AutoSize = false;
            }

            control.Top = _top;
            control.Left = _y5;
            control.Width = Width - 10;
            this.Controls.Add(control);

            if (control is Label labelDescription)
            {
                // Measured with WordBreak at the label's current size, which gives the height that
                // the wrapped text needs at that width.
                Size size = System.Windows.Forms.TextRenderer.MeasureText(labelDescription.CreateGraphics(), labelDescription.Text, labelDescription.Font, labelDescription.Size, System.Windows.Forms.TextFormatFlags.WordBreak);
                labelDescription.Height = size.Height;
            }

            // The next control goes directly below this one, with no gap.
            _top += control.Height;
        }
    }
}
