/*
 * Shows the caption for an integer value in a label, paints a small up/down arrow pair at the
 * right edge, and opens a menu of captions when clicked. A value maps to a caption by index into
 * _captions when _values is null, or by the position of the matching entry in _values otherwise.
 * The menu is built on the first click; picking an item sets _value, re-syncs the label text and
 * menu check marks through ResetLabelAndMenuCheck, then raises ValueChanged. Pixel offsets are
 * scaled from 96 dpi once, in the constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norlania.GUI
{
  /// <summary>
  /// A control that shows the chosen value and lets the user pick another one from a menu.
  /// </summary>
  [System.ComponentModel.Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(System.ComponentModel.Design.IDesigner))]
  public class MultivalentChoice : System.Windows.Forms.UserControl
  {
    // Code to get dpiX and dpiY to make sizes independent of screen resolution
    // The points are already provided for normal 96 dpi resolution
    // DpiAwareX and DpiAwareY adapt sizes for other resolutions
    private readonly float _dpiX = 96;
    private readonly float _dpiY = 96;
    /// <summary>
    /// Arrow-glyph offsets, scaled once from 96 dpi values; at 144 dpi, for example, _11px becomes
    /// (int)(11*1.5) = 16.
    /// </summary>
    private readonly int _3px;
    private readonly int _7px;
    private readonly int _9px;
    private readonly int _11px;
    private readonly int _13px;

    /// <summary>
    /// Holds either an index into _captions (when _values is null) or one of the entries of
    /// _values.
    /// </summary>
    int _value = 0;
    protected string[] _captions = new string[] { "one", "two", "three" };
    /// <summary>
    /// When set, it runs parallel to _captions: _values[i] is the value for _captions[i].
    /// </summary>
    protected int[]    _values;

    readonly System.Drawing.Pen    _pen       = System.Drawing.Pens.DimGray;
    readonly System.Drawing.Brush  _fillBrush = System.Drawing.Brushes.LightGray;

    private System.Windows.Forms.Label _label;
    public event System.EventHandler ValueChanged;
    System.Windows.Forms.ContextMenuStrip _menu;

    public MultivalentChoice()
    {
      // A Graphics for the whole screen supplies the display dpi; it is disposed as soon as both
      // values are read.
      System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
      _dpiX = g.DpiX;
      _dpiY = g.DpiY;
      g.Dispose();

      // These must come after the dpi is read, because DpiAwareX divides _dpiX by 96.
      _3px          = DpiAwareX(3);
      _7px          = DpiAwareX(7);
      _9px          = DpiAwareX(9);
      _11px         = DpiAwareX(11);
      _13px         = DpiAwareX(13);

      InitializeComponent();
      // The label covers part of the control, so its clicks are forwarded; clicking the text then
      // opens the menu as well.
      _label.Click += new EventHandler(OnLabelClick);
      // Runs after InitializeComponent because it writes _label.Text.
      ResetLabelAndMenuCheck();
    }

    void OnLabelClick(object sender, EventArgs e)
    {
      OnClick(e);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      int width = this.Width;
      System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
      // Upper triangle: apex at (width-7, 3), base on y=7 from width-11 to width-3; the second
      // path mirrors it downward with its apex at y=13.
      path.AddLine(width - _11px, _7px, width-_7px, _3px);
      path.AddLine(width-_7px, _3px, width-_3px, _7px);
      path.CloseFigure();

      e.Graphics.FillPath(_fillBrush, path);
      e.Graphics.DrawPath(_pen, path);

      path = new System.Drawing.Drawing2D.GraphicsPath();
      path.AddLine(width-_11px, _9px, width-_7px, _13px);
      path.AddLine(width-_7px, _13px, width-_3px, _9px);
      path.CloseFigure();

      e.Graphics.FillPath(_fillBrush, path);
      e.Graphics.DrawPath(_pen, path);
    }

    void OnMenuItemClicked(object sender, EventArgs e)
    {
      ToolStripMenuItem item = sender as ToolStripMenuItem;
      if(item == null) return;
      string name = item.Text;
      // The loop does not break, so if two captions are equal the last match sets the value.
      for(int i=0; i<_captions.Length; i++)
      {
        if(_captions[i] == name)
        {
          if(_values == null)
          {
            _value = i;
          }
          else
          {
            _value = _values[i];
          }
        }
      }
      ResetLabelAndMenuCheck();
      if(ValueChanged != null)
      {
        // Handlers receive the clicked menu item as sender, not this control.
        ValueChanged(sender, e);
      }
    }

    protected override void OnClick(EventArgs e)
    {
      base.OnClick(e);
      if(_menu == null)
      {
        // The menu is built once from the captions present at the first click.
        _menu = new ContextMenuStrip();
        // Copies the control's Tag, which is where MenuTag keeps its value until the menu exists.
        _menu.Tag = this.Tag;
        foreach(string caption in _captions)
        {
          ToolStripMenuItem item = new ToolStripMenuItem() { Text = caption };
          item.Click += new EventHandler(OnMenuItemClicked);
          _menu.Items.Add(item);
        }
        ResetLabelAndMenuCheck();
      }
      // The menu opens at the control's left edge, 20 scaled pixels above its top.
      _menu.Show(this, new Point(0, DpiAwareY(-20)));
    }

    private void ResetLabelAndMenuCheck()
    {
      string caption = string.Empty;
      if(_values == null)
      {
        caption = _captions[(byte)_value];
      }
      else
      {
        // If no entry of _values equals _value, the caption stays empty and no menu item is
        // checked.
        for(int i=0; i<_values.Length; i++)
        {
          if(_values[i] == _value)
          {
            caption = _captions[i];
            break;
          }
        }
      }
      if(_menu != null)
      {
        foreach(ToolStripMenuItem item in _menu.Items)
        {
          // Check marks are matched by caption text, so exactly the items whose text equals the
          // caption are checked.
          item.Checked = item.Text.Equals(caption);
        }
      }
      _label.Text = caption;
    }

    public int Value
    {
      get { return _value; }
      set
      {
        _value = value;
        ResetLabelAndMenuCheck();
      }
    }

    public object MenuTag
    {
      get { return (_menu == null) ? null : _menu.Tag; }
      set
      {
        // Before the first click there is no menu, so the value waits in Tag and OnClick copies it
        // across.
        if(_menu == null)
        {
          this.Tag = value;
        }
        else
        {
          _menu.Tag = value;
        }
      }
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // label
      // 
      _label = new System.Windows.Forms.Label();
      _label.AutoSize = true;
      _label.Top = DpiAwareY(4);
      _label.Name = "label";
      _label.TabIndex = 0;
      _label.Text = "label";
      // 
      // MultivalentChoice
      // 
      this.Controls.Add(_label);
      this.Size = new Size(DpiAwareX(200), DpiAwareY(20));
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    protected int DpiAwareX(int x)
    {
      // The cast truncates: 3 at 120 dpi gives 3.75, returned as 3.
      return (int)(x*(_dpiX/96f));
    }

    protected int DpiAwareY(int y)
    {
      return (int)(y*(_dpiY/96f));
    }
  }
}
