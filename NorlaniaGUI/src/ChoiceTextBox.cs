/*
 * A text field with a small choice menu: a FlatTextBox fills the control except for a narrow strip
 * on the right, where two small triangles are painted. A mouse release in that strip, or Alt+Up or
 * Alt+Down in the text, opens a context menu of preset strings, and picking one replaces the whole
 * text. Text, ReadOnly, UpperCaseOnly, Type and focus are passed through to the inner box, and its
 * key events are raised again as this control's own. ReadOnly suppresses the menu, the application
 * of a choice and the repaint on focus changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Norlania.GUI
{
    public class ChoiceTextBox : IxmemexControl, IFlatTextBox
    {
        private ContextMenuStrip _menu;
        /// <summary>
        /// Choices in the order they were added; the menu items, not this list, supply the text
        /// that is applied on click.
        /// </summary>
        private List<string> _choiceList = null;

        private FlatTextBox _textBox = new FlatTextBox();

        private Pen _borderPen = Pens.Gray;
        private Pen _pen = Pens.DimGray;
        private Brush _fillBrush = Brushes.LightGray;

        public ChoiceTextBox()
        {
            _choiceList = new List<string>();
            _menu = new ContextMenuStrip();

            Controls.Add(_textBox);
            _textBox.KeyUp += new KeyEventHandler(OnTextBoxKeyUp);
            _textBox.KeyPress += new KeyPressEventHandler(OnTextBoxKeyPress);
            _textBox.KeyDown += new KeyEventHandler(OnTextBoxKeyDown);

            SetTextBoxSize();
        }

        public override string Text
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value; }
        }

        public int TextLength
        {
            get { return _textBox.TextLength; }
        }

        public bool ReadOnly
        {
            get { return _textBox.ReadOnly; }
            set { _textBox.ReadOnly = value; }
        }

        public TextBox TextBox
        {
            get { return _textBox.TextBox; }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            SetTextBoxSize();
            Invalidate();
        }

        private void SetTextBoxSize()
        {
            _textBox.Left = 0;
            // Leaves a DpiAwareX(15) strip on the right; OnMouseUp and ShowMenu use the same width
            // for the hit area and the menu anchor.
            _textBox.Width = Width - DpiAwareX(15);
            _textBox.Top = 0;
            _textBox.Height = Height;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            var width = Width;
            GraphicsPath gp = new GraphicsPath();

            // Both triangles share these x positions: the outer corners at offsets 11 and 3 from
            // the right edge and the apex at offset 7.
            var p1X = width - DpiAwareX(11);
            var p2X = width- DpiAwareX(7);
            var p3X = width - DpiAwareX(3);
            var p1p2Y = DpiAwareY(3);
            var p3Y = DpiAwareY(7);
            
            // Upper triangle, with its apex at y 3 and its base at y 7, pointing up.
            gp.AddLine(p1X, p3Y, p2X, p1p2Y);
            gp.AddLine(p2X, p1p2Y, p3X, p3Y);
            gp.CloseFigure();
            e.Graphics.FillPath(_fillBrush, gp);
            e.Graphics.DrawPath(_pen, gp);

            gp = new GraphicsPath();
            var p4Y = DpiAwareY(9);
            var p5Y = DpiAwareY(13);
            // Lower triangle, with its base at y 9 and its apex at y 13, pointing down.
            gp.AddLine(p1X, p4Y, p2X, p5Y);
            gp.AddLine(p2X, p5Y, p3X, p4Y);
            gp.CloseFigure();
            e.Graphics.FillPath(_fillBrush, gp);
            e.Graphics.DrawPath(_pen, gp);
        }
        
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // The text box covers the rest of the control, so only releases over the strip reach
            // this handler in practice.
            if (e.X > Width - DpiAwareX(15))
            {
                ShowMenu();
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            if (_textBox.ReadOnly) return;

            Invalidate();
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            if (_textBox.ReadOnly) return;

            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Passes focus on to the inner box so typing lands there; Focused likewise reports the
            // inner box's state.
            _textBox.Focus();
        }
        
        public override bool Focused { get { return _textBox.Focused; } }

        public bool UpperCaseOnly
        {
            get { return _textBox.UpperCaseOnly; }
            set { _textBox.UpperCaseOnly = value; }
        }

        public FlatTextBoxType Type { get => _textBox.Type; set => _textBox.Type = value; }

        public void SelectAll()
        {
            _textBox.SelectAll();
        }

        public void AddChoice(string value)
        {
            // Duplicate values are accepted and each becomes its own menu item.
            _choiceList.Add(value);

            var item = new ToolStripMenuItem() { Text = value };
            item.Click += new EventHandler(MenuClicked);
            _menu.Items.Add(item);
        }

        public void Clear()
        {
            _choiceList.Clear();
            _menu.Items.Clear();
            Invalidate();
        }

        protected void OnTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            OnKeyUp(e);
        }

        protected void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // The control's KeyDown handlers run before the menu opens.
            OnKeyDown(e);

            if(e.Alt && (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up))
            {
                ShowMenu();
            }
        }

        protected void OnTextBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            if (UpperCaseOnly)
            {
                // The character is upper-cased before it is raised again, so this control's
                // KeyPress handlers see the upper-case form.
                if (Char.IsLower(e.KeyChar))
                    e.KeyChar = Char.ToUpper(e.KeyChar);
            }

            OnKeyPress(e);
        }

        private void MenuClicked(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            // ReadOnly is checked again at click time, independently of the check made in
            // ShowMenu.
            if (_textBox.ReadOnly) return;

            if (item == null)
                return;

            string value = item.Text;
            if (UpperCaseOnly)
            {
                // The choice text is upper-cased here as well, because UpperCaseOnly otherwise
                // acts only on typed keys.
                value = value.ToUpper();
            }

            _textBox.Text = value;
        }

        private void ShowMenu()
        {
            if (_textBox.ReadOnly) return;

            // The upward shift grows with the item count: 5 items give 5 * DpiAwareY(-8), and the
            // menu opens leftward from the strip.
            var offsetY = _menu.Items.Count * DpiAwareY(-8);
            _menu.Show(this, new Point(Width - DpiAwareX(15), offsetY), ToolStripDropDownDirection.Left);
        }

        bool IFlatTextBox.Visible
        {
            // The explicit interface member maps to the control's own Visible, not to the inner
            // text box's.
            get => Visible;
            set => Visible = value;
        }
    }
}
