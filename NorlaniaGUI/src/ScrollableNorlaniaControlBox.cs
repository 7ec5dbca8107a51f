using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Norlania.GUI
{
    /// <summary>
    /// Represents a specialized control box that embeds an NorlaniaScrollablePanel
    /// and allows dynamic addition and layout of child controls.
    /// </summary>
    /// <remarks>
    /// This control wraps an internal panel that can scroll its contents when they exceed
    /// the available client area. It supports dynamic addition of labels, empty lines, and
    /// custom controls with automatic layout management.
    /// <para>Key features:</para>
    /// <list type="bullet">
    /// <item><description>Automatic layout of child controls stacked from top to bottom</description></item>
    /// <item><description>Scroll support for overflow content</description></item>
    /// <item><description>Bold and underlined label variants derived from the control font</description></item>
    /// <item><description>Clear method for resetting all controls</description></item>
    /// <item><description>Resize support with dynamic control repositioning</description></item>
    /// </list>
    /// </remarks>
    public class ScrollableNorlaniaControlBox : NorlaniaGroupBox
    {
        /// <summary>
        /// Font for bold labels, cached from the group box font.
        /// </summary>
        private Font _fontBold;

        /// <summary>
        /// Font for underlined labels, cached from the group box font.
        /// </summary>
        private Font _fontUnderline;

        /// <summary>
        /// Overrides OnCreateControl to initialize fonts and add the internal panel.
        /// </summary>
        protected override void OnCreateControl()
        {
            // Fonts are derived from Font only here, so bold and underlined labels need the
            // control to be created first, and a later change of Font does not reach them.
            base.OnCreateControl();

            _fontBold = new Font(Font, FontStyle.Bold);
            _fontUnderline = new Font(Font, FontStyle.Underline);

            // The panel fills the inner area, and anchoring all four sides makes it follow every
            // resize of the box, which then triggers the re-layout in OnResize.
            _panel.Width = InnerWidth;
            _panel.Height = InnerHeight;
            _panel.Top = InnerTop;
            _panel.Left = InnerLeft;
            _panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(_panel);
        }

        /// <summary>
        /// Collection of all controls added to this control box.
        /// </summary>
        private List<Control> _controls = new List<Control>();

        /// <summary>
        /// Current vertical position for positioning the next control being added.
        /// </summary>
        private int _top = 0;

        /// <summary>
        /// The internal scrollable panel that contains all child controls.
        /// </summary>
        private NorlaniaScrollablePanel _panel = new NorlaniaScrollablePanel();

        /// <summary>
        /// Clears all controls from the internal panel and resets the layout.
        /// </summary>
        public void Clear()
        {
            // Clear may be called from a worker thread. BeginInvoke queues the call on the UI
            // thread, so this call returns before anything is cleared.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(Clear));
                return;
            }

            // The list, the panel content and the row offset must be reset together, or the next
            // control would be stacked below controls that no longer exist.
            _controls.Clear();
            _panel.ClearContentPanel();
            _top = 0;
        }

        /// <summary>
        /// Adds an empty spacing line.
        /// </summary>
        public void AddEmptyLine()
        {
            // A spacer with no content; only its height moves the next row down.
            Panel panel = new Panel() { Height = _y10 };
            AddControl(panel);
        }

        /// <summary>
        /// Adds a plain text label with the specified text content.
        /// </summary>
        /// <param name="text">The text content of the label.</param>
        public void AddLabel(string text)
        {
            Label label = new Label();
            // With mnemonics off, an '&' in the text is shown as typed and is not treated as an
            // access-key marker.
            label.UseMnemonic = false;
            label.Text = text;
            AddControl(label);
        }

        /// <summary>
        /// Adds a bold text label with the specified text content.
        /// </summary>
        /// <param name="text">The text content of the label.</param>
        public void AddBoldLabel(string text)
        {
            Label label = new Label();
            label.UseMnemonic = false;
            label.Text = text;
            label.Font = _fontBold;
            AddControl(label);
        }

        /// <summary>
        /// Adds an underlined text label with the specified text content.
        /// </summary>
        /// <param name="text">The text content of the label.</param>
        public void AddUnderlineLabel(string text)
        {
            Label label = new Label();
            label.UseMnemonic = false;
            label.Text = text;
            label.Font = _fontUnderline;
            AddControl(label);
        }

        /// <summary>
        /// Adds an arbitrary control to the internal panel and layout.
        /// </summary>
        /// <param name="control">The control to add. Labels will be set to AutoSize = false.</param>
        public void AddControl(Control control)
        {
            // AutoSize is turned off so that the width set during layout holds, the text wraps,
            // and the height can be measured for that width.
            if (control is Label)
                (control as Label).AutoSize = false;

            // The control is kept in _controls so OnResize can lay it out again. It is positioned
            // only after the panel holds it.
            _controls.Add(control);
            _panel.AddControl(control);
            MoveControlOnInternalPanel(control);
        }

        /// <summary>
        /// Positions a control within the internal panel at the current vertical offset and updates the offset.
        /// </summary>
        /// <param name="control">The control to position and layout.</param>
        private void MoveControlOnInternalPanel(Control control)
        {
            control.Top = _top;
            control.Left = 0; // you can't start in the middle of a row, a new row begins at the left side
            // Example: if the panel is 300 wide and DpiAwareX(20) yields 20, every row is 280
            // wide.
            control.Width = _panel.Width - DpiAwareX(20); // take the scrollbar width (with extra space) into account
            if (control is Label)
            {
                Label label = control as Label;
                // WordBreak, bounded by the width just set, gives the height of the wrapped text.
                // Label heights therefore change whenever the width changes.
                Size size = TextRenderer.MeasureText(label.CreateGraphics(), label.Text, label.Font, label.Size, TextFormatFlags.WordBreak);
                label.Height = size.Height;
            }
            // Rows stack without gaps. For example, labels 13 and 26 high put the next control at
            // 39.
            _top += control.Height;
        }

        /// <summary>
        /// Handles resize events by repositioning all child controls and adjusting scrollbar range.
        /// </summary>
        /// <param name="e">Event arguments for the resize event.</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // OnResize can run before any control is added, even before OnCreateControl, and then
            // there is nothing to lay out.
            if (_controls == null || _controls.Count == 0)
                return;

            // Widths depend on the new panel size and label heights depend on those widths, so
            // every row is placed again from the top.
            _top = 0; // set current row position to top again
            _panel.SuspendLayout();
            foreach (Control control in _controls)
            {
                MoveControlOnInternalPanel(control);
            }
            // The scroll range is reset only after all rows have their final positions, so it
            // covers the new total height.
            _panel.ResetScrollBarMaximum();
            _panel.ResumeLayout();
        }
    }
}
