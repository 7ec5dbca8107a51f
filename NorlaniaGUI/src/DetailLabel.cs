using Norlania.Library;
using Norlania.Library.DataTypes;
using Internationalization;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Norlania.GUI
{
    /// <summary>
    /// A user control that displays a label with a context menu for selecting label types (Phone, Mobile, Fax, Email).
    /// </summary>
    /// <remarks>
    /// This control can be used for general labels with custom captions or specialized for contact information
    /// with predefined types (Phone, Mobile, Fax, E-mail). When used for contact information, the control
    /// automatically handles menu updates and type selection.
    /// <para>Key features:</para>
    /// <list type="bullet">
    /// <item><description>Automatic context menu when clicked</description></item>
    /// <item><description>Support for contact information type selection</description></item>
    /// <item><description>Visual update with checked menu items</description></item>
    /// <item><description>Responsive layout that updates on size changes</description></item>
    /// </list>
    /// </remarks>
    [System.ComponentModel.Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(System.ComponentModel.Design.IDesigner))]
    public class DetailLabel : IxmemexControl
    {
        /// <summary>
        /// The currently selected contact information type (used for contact information mode).
        /// </summary>
        private ContactInformationTypeEnumeration _contactInformationType;

        /// <summary>
        /// Array of menu item caption strings that will be displayed in the context menu.
        /// </summary>
        private string[] _captions;

        /// <summary>
        /// The context menu strip displayed when the label is clicked.
        /// </summary>
        private ContextMenuStrip _menu;

        /// <summary>
        /// Indicates whether this instance is configured for contact information usage.
        /// </summary>
        private bool _isContactInformation;

        /// <summary>
        /// The underlying System.Windows.Forms.Label control that displays the text.
        /// </summary>
        private Label _label;

        /// <summary>
        /// Pen used for drawing the context menu indicator chevron border.
        /// </summary>
        private System.Drawing.Pen _pen = System.Drawing.Pens.DimGray;

        /// <summary>
        /// Brush used for filling the context menu indicator chevron background.
        /// </summary>
        private System.Drawing.Brush _fillBrush = System.Drawing.Brushes.LightGray;

        /// <summary>
        /// Container for component designer-managed resources.
        /// </summary>
        private System.ComponentModel.IContainer _components = null;

        /// <summary>
        /// Initializes a new instance of the DetailLabel class with custom captions.
        /// </summary>
        /// <param name="captions">Array of captions to display in the context menu.</param>
        public DetailLabel(string[] captions)
        {
            // The array must hold at least one entry, because outside contact-information mode the
            // label always shows _captions[0].
            _captions = captions;
            _isContactInformation = false;

            // The label must exist before Init, because ResetLabel writes its text.
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the DetailLabel class with predefined contact information types.
        /// </summary>
        public DetailLabel()
        {
            // MenuClicked casts a caption's index to ContactInformationTypeEnumeration, and
            // ResetLabel uses the enumeration value as an index. The order of these captions must
            // therefore match the enumeration.
            _captions = new string[] { I.T("Telefoon"), I.T("Mobiel"), I.T("Fax"), I.T("E-mail") };
            _isContactInformation = true;

            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Initializes the menu strip and sets the default type to Phone (for contact information mode).
        /// </summary>
        private void Init()
        {
            // Unlike TrivalentChoice, the menu is built right away, so ResetLabel can always rely
            // on _menu.
            _menu = new ContextMenuStrip();
            foreach (string caption in _captions)
            {
                ToolStripMenuItem item = new ToolStripMenuItem() { Text = caption };
                item.Click += MenuClicked;

                _menu.Items.Add(item);
            }

            if (_isContactInformation)
                _contactInformationType = ContactInformationTypeEnumeration.Phone;
            ResetLabel();
        }

        /// <summary>
        /// Overrides the default paint operation to draw the chevron indicators.
        /// </summary>
        /// <param name="sender">The control that is painting.</param>
        /// <param name="e">Paint event arguments containing the graphics context.</param>
        private void OnDetailLabelPaint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            int width = Width;
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            // Example at a scale where DpiAwareX returns its argument: with Width 200 the chevron
            // points lie at x 189, 193 and 197.
            int x = width - DpiAwareX(11);
            int x2 = width - DpiAwareX(7);
            int x3 = width - DpiAwareX(3);
            int y1 = DpiAwareY(3);
            int y2 = DpiAwareY(7);
            path.AddLine(x, y2, x2, y1);
            path.AddLine(x2, y1, x3, y2);
            path.CloseFigure();

            e.Graphics.FillPath(_fillBrush, path);
            e.Graphics.DrawPath(_pen, path);

            path = new System.Drawing.Drawing2D.GraphicsPath();
            y1 = DpiAwareY(9);
            y2 = DpiAwareY(13);
            path.AddLine(x, y1, x2, y2);
            path.AddLine(x2, y2, x3, y1);
            path.CloseFigure();

            e.Graphics.FillPath(_fillBrush, path);
            e.Graphics.DrawPath(_pen, path);
        }

        /// <summary>
        /// Gets or sets the text displayed on the underlying label.
        /// </summary>
        /// <returns>The text content of the label control.</returns>
        [System.ComponentModel.DefaultValue("Label")]
        public override string Text
        {
            // The text goes straight to the inner label. ResetLabel overwrites it whenever the
            // selection or Type changes.
            get
            {
                return _label.Text;
            }
            set
            {
                _label.Text = value;
            }
        }

        /// <summary>
        /// Handles the Resize event by invalidating and updating the control layout.
        /// </summary>
        /// <param name="sender">The control that was resized.</param>
        /// <param name="e">Event arguments for the resize event.</param>
        private void OnDetailLabelResize(object sender, EventArgs e)
        {
            // The chevron positions depend on Width, so the control is repainted at once after
            // every size change.
            this.Invalidate();
            this.Update();
        }

        /// <summary>
        /// Handles the Click event for context menu items by updating the selected type and refreshing the UI.
        /// </summary>
        /// <param name="sender">The ToolStripMenuItem that was clicked.</param>
        /// <param name="e">Event arguments for the menu item click.</param>
        private void MenuClicked(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem == null)
                return;

            string itemText = menuItem.Text;
            for (int i = 0; i < _captions.Length; i++)
            {
                if (_captions[i] == itemText)
                {
                    // Only contact-information mode stores the chosen item. In the other mode,
                    // clicking an item leaves the shown caption as it was.
                    if (_isContactInformation)
                        _contactInformationType = (ContactInformationTypeEnumeration)i;
                }
            }

            ResetLabel();
        }

        /// <summary>
        /// Handles the Click event of the underlying label by showing the context menu.
        /// </summary>
        /// <param name="sender">The label control that was clicked.</param>
        /// <param name="e">Event arguments for the click event.</param>
        private void OnDetailLabelClick(object sender, EventArgs e)
        {
            // Both the control and the inner label use this handler, so a click anywhere opens the
            // menu, DpiAwareY(20) pixels above the top-left corner.
            _menu.Show(this, new System.Drawing.Point(0, DpiAwareY(-20)));
        }

        /// <summary>
        /// Updates the displayed label text and menu item check state based on the current selection.
        /// </summary>
        private void ResetLabel()
        {
            // Outside contact-information mode the first caption is always shown and checked. In
            // contact-information mode, a type value outside the caption range throws here.
            string caption = _isContactInformation ? _captions[(byte)_contactInformationType] : _captions[0];

            foreach (ToolStripMenuItem menuItem in _menu.Items)
            {
                menuItem.Checked = menuItem.Text.Equals(caption);
            }

            _label.Text = caption;
        }

        /// <summary>
        /// Gets or sets the contact information type selected in the menu (only for contact information mode).
        /// </summary>
        /// <returns>The selected contact information type.</returns>
        public ContactInformationTypeEnumeration Type
        {
            get { return (_contactInformationType); }
            set
            {
                // The value is not checked. A type outside the caption range fails in ResetLabel,
                // and outside contact-information mode it is stored but not shown.
                _contactInformationType = value;
                ResetLabel();
            }
        }

        /// <summary>
        /// Releases unmanaged resources and optionally releases managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (_components != null))
            {
                _components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Initializes the control's child components and layout.
        /// </summary>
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
            this._label.Click += OnDetailLabelClick;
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
            this.Click += OnDetailLabelClick;
            this.Resize += OnDetailLabelResize;
            this.Paint += OnDetailLabelPaint;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
