/*
 * A flat ComboBox that draws a light gray one-pixel border after the base handles message 15,
 * turns light yellow while focused and white after focus leaves. It records the text selection
 * when a choice is committed and on leave, and reapplies that selection whenever the control is
 * resized.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Norlania.GUI
{
    public class NorlaniaComboBox : ComboBox
    {
        private int _start;
        private int _length;

        public NorlaniaComboBox()
        {
            this.FlatStyle = FlatStyle.Flat;
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            // The Simple style is skipped, and the border is drawn over the client area after the
            // base painting.
            if (m.Msg == 15 && this.DropDownStyle != ComboBoxStyle.Simple)
            {
                using (Graphics g = Graphics.FromHwnd(this.Handle))
                {
                    g.DrawRectangle(Pens.LightGray, 0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
                }
            }
        }

        protected override void OnEnter(System.EventArgs e)
        {
            base.OnEnter(e);
            this.BackColor = Color.LightYellow;
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            SetComboBoxSelection();
        }

        protected override void OnSelectionChangeCommitted(System.EventArgs e)
        {
            // The selection is saved before the base raises its event.
            SaveComboBoxSelectionState();
            base.OnSelectionChangeCommitted(e);
        }

        protected override void OnLeave(System.EventArgs e)
        {
            SaveComboBoxSelectionState();
            base.OnLeave(e);
            this.BackColor = Color.White;
        }

        private void SaveComboBoxSelectionState()
        {
            _start = this.SelectionStart;
            _length = this.SelectionLength;
        }

        private void SetComboBoxSelection()
        {
            // Negative saved values are raised to zero.
            if (_start < 0)
                _start = 0;

            if (_length < 0)
                _length = 0;

            // Any exception from Select is swallowed, so a resize never fails because of the
            // stored selection.
            try
            {
                this.Select(_start, _length);
            }
            catch
            { }
        }
    }
}
