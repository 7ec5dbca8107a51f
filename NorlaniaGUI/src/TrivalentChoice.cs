using Norlania.Library.DataTypes;
using Internationalization;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norlania.GUI
{
    /// <summary>
    /// A user control that allows selecting a tri-state value (Unknown, Yes, No) via a context menu.
    /// </summary>
    /// <remarks>
    /// This control displays a label and a small dropdown indicator (chevrons) that when clicked shows
    /// a context menu with three options. The control tracks and displays the currently selected
    /// <see cref="Trivalent"/> value, and updates its visual state when the value changes.
    /// <para>Key features:</para>
    /// <list type="bullet">
    /// <item><description>Tri-state value selection (Unknown, Yes, No)</description></item>
    /// <item><description>Visual indicator that updates to show current selection</description></item>
    /// <item><description>Context menu with checkmarks for the active option</description></item>
    /// <item><description>Custom painting with dropdown chevrons</description></item>
    /// </list>
    /// </remarks>
    [System.ComponentModel.Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(System.ComponentModel.Design.IDesigner))]
    public class TrivalentChoice : UserControl
    {
        /// <summary>
        /// The internal label that displays the current selection text.
        /// </summary>
        private Label _label;

        /// <summary>
        /// The context menu that appears when the label is clicked, containing three choice items.
        /// </summary>
        private ContextMenuStrip _menu;

        /// <summary>
        /// The current tri-state value being displayed and operated by the control.
        /// </summary>
        private Trivalent _value = Trivalent.Unknown;

        /// <summary>
        /// Localized caption text for the three tri-state options: Unknown (0), Yes (1), No (2).
        /// </summary>
        protected string[] _captions = new string[] { I.T("onbekend"), I.T("ja"), I.T("nee") };

        /// <summary>
        /// Pen used for drawing the dropdown chevron border.
        /// </summary>
        private readonly Pen _pen = Pens.DimGray;

        /// <summary>
        /// Brush used for filling the dropdown chevron background.
        /// </summary>
        private readonly Brush _fillBrush = Brushes.LightGray;

        /// <summary>
        /// Initializes a new instance of the TrivalentChoice class.
        /// </summary>
        public TrivalentChoice()
        {
            InitializeComponent();

            // The label covers part of the control, so its clicks are passed on and clicking the
            // text also opens the menu.
            _label.Click += OnLabelClick;
            // The menu does not exist yet, so only the label text is set here.
            ResetLabelAndMenuCheck();
        }

        /// <summary>
        /// Handles the Click event of the internal label by forwarding to the control's OnClick method.
        /// </summary>
        /// <param name="sender">The label control that was clicked.</param>
        /// <param name="e">Event arguments for the click event.</param>
        private void OnLabelClick(object sender, EventArgs e)
        {
            OnClick(e);
        }

        /// <summary>
        /// Overrides the Paint event to draw chevron indicators for the dropdown menu.
        /// </summary>
        /// <param name="e">Paint event arguments containing the graphics context.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The chevrons are placed in fixed pixels from the right edge. At Width 200 they span
            // x 189 to 197, with the upper one on y 3 to 7 and the lower one on y 9 to 13.
            int x = Width;

            // top chevron (pointing up)
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            path.AddLine(x - 11, 7, x - 7, 3);
            path.AddLine(x - 7, 3, x - 3, 7);
            path.CloseFigure();

            e.Graphics.FillPath(_fillBrush, path);
            e.Graphics.DrawPath(_pen, path);

            // bottom chevron (pointing down)
            path = new System.Drawing.Drawing2D.GraphicsPath();
            path.AddLine(x - 11, 9, x - 7, 13);
            path.AddLine(x - 7, 13, x - 3, 9);
            path.CloseFigure();

            e.Graphics.FillPath(_fillBrush, path);
            e.Graphics.DrawPath(_pen, path);
        }

        /// <summary>
        /// Handles the Click event for context menu items by updating the selected value and refreshing the UI.
        /// </summary>
        /// <param name="sender">The ToolStripMenuItem that was clicked.</param>
        /// <param name="e">Event arguments for the menu item click.</param>
        private void OnMenuItemClicked(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem == null)
                return;

            string itemText = menuItem.Text;
            // The value is found by caption text, and the caption's index is cast to Trivalent.
            // The order of _captions must therefore match the enum values. With duplicate captions
            // the last match wins, and no match leaves the value unchanged.
            for (int i = 0; i < _captions.Length; i++)
            {
                if (_captions[i] == itemText)
                {
                    _value = (Trivalent)i;
                }
            }

            ResetLabelAndMenuCheck();
        }

        /// <summary>
        /// Overrides the Click event to show the context menu when the control is clicked.
        /// </summary>
        /// <param name="e">Event arguments for the click event.</param>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            // The menu is built on the first click only. Earlier calls to ResetLabelAndMenuCheck
            // skipped it, so its check marks are synced right after it is built.
            if (_menu == null)
            {
                _menu = new ContextMenuStrip();
                // menu items are created from the localized captions
                foreach (string caption in _captions)
                {
                    ToolStripMenuItem item = new ToolStripMenuItem { Text = caption };
                    item.Click += OnMenuItemClicked;
                    _menu.Items.Add(item);
                }

                ResetLabelAndMenuCheck();
            }

            // The menu opens 20 pixels above the control's top-left corner.
            _menu.Show(this, new System.Drawing.Point(0, -20));
        }

        /// <summary>
        /// Updates the displayed label text and checks the corresponding menu item to reflect the current value.
        /// </summary>
        private void ResetLabelAndMenuCheck()
        {
            // The enum value is used as an array index. Any value outside 0 to 2 throws here.
            string caption = _captions[(byte)_value];

            // update menu
            if (_menu != null)
            {
                foreach (ToolStripMenuItem menuItem in _menu.Items)
                {
                    menuItem.Checked = menuItem.Text.Equals(caption);
                }
            }

            // update label
            _label.Text = caption;
        }

        /// <summary>
        /// Gets or sets the current tri-state value of this control.
        /// </summary>
        /// <remarks>
        /// Setting this property updates the displayed label text and context menu check state.
        /// </remarks>
        public Trivalent Value
        {
            get { return _value; }
            set
            {
                // No event is raised, so owners only see a change by reading Value.
                _value = value;
                ResetLabelAndMenuCheck();
            }
        }

        /// <summary>
        /// Initializes the control's child components and layout.
        /// </summary>
        /// <remarks>
        /// This method sets up the internal label control.
        /// </remarks>
        private void InitializeComponent()
        {
            this._label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // _label
            //
            this._label.AutoSize = true;
            this._label.Location = new System.Drawing.Point(0, 4);
            this._label.Name = "label";
            this._label.Size = new System.Drawing.Size(29, 13);
            this._label.TabIndex = 0;
            this._label.Text = "label";
            //
            // DetailLabel
            //
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.StaticText;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._label);
            this.MaximumSize = new System.Drawing.Size(1000, 20);
            this.MinimumSize = new System.Drawing.Size(0, 5);
            this.Name = "DetailLabel";
            this.Size = new System.Drawing.Size(200, 20);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
