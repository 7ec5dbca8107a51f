/*
 * Scrolls a vertical stack of child controls kept in an inner content panel, whose Height follows
 * the lowest child's bottom plus a margin. A VScrollBar moves that panel by setting its Top to
 * minus the scroll value. Children must go through AddControl and RemoveControl, which run on the
 * UI thread under _panelLock; adding anything else directly throws. _bottoms remembers each
 * child's last Bottom, so a move or resize only grows the content height when the child reaches
 * lower than before. The scroll Maximum is the overflow plus LargeChange, and the bar is hidden
 * when nothing overflows.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using Norlania.Library.DataTypes;

namespace Norlania.GUI
{
  public class NorlaniaScrollablePanel : IxmemexControl
  {
    /// <summary>
    /// Gap kept below the lowest child; it is part of the content height.
    /// </summary>
    readonly int _bottomMargin;

    protected VScrollBar    _scrollBar    = new VScrollBar();
    protected Panel         _contentPanel = new Panel();

    private object                       _panelLock   = new object();
    /// <summary>
    /// Last seen Bottom of each child, used to tell whether a move or resize made it reach lower.
    /// </summary>
    private Dictionary<Control, int>     _bottoms     = new Dictionary<Control, int>();

    public NorlaniaScrollablePanel() 
    { 
      _bottomMargin = _y5;

      // Every Maximum below is overflow + LargeChange, so content 500 high in a client 300 high
      // gives Maximum 300; with no overflow Maximum equals LargeChange and the bar is hidden.
      _scrollBar.LargeChange = 100;
      _contentPanel.Height = 0;
    }

    protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
    {
      base.OnMouseWheel(e);
      // Subtracts the wheel delta, so a forward roll scrolls up, and clamps the result to
      // Minimum..Maximum-LargeChange.
      int value = NumberTools.StayWithinRange(_scrollBar.Value - e.Delta, _scrollBar.Minimum, _scrollBar.Maximum - _scrollBar.LargeChange);
      _scrollBar.Value = value;
    }
    
    protected override void OnCreateControl()
    {
      base.OnCreateControl();
      
      _contentPanel.Name  = "_contentPanel";
      _contentPanel.Width = base.ClientSize.Width - _scrollBar.Width;
      
      _scrollBar.Name       = "_scrollBar";
      _scrollBar.Left       = base.ClientSize.Width - _scrollBar.Width;
      _scrollBar.Height     = base.ClientSize.Height;
      _scrollBar.SmallChange = _y25;
      _scrollBar.Maximum = Math.Max(0, _contentPanel.Height - this.Height) + _scrollBar.LargeChange;

      _scrollBar.ValueChanged   += new System.EventHandler(ScrollBarValueChanged);
      _scrollBar.VisibleChanged += new EventHandler(ScrollBarVisibleChanged);
      
      Controls.Add(_contentPanel);
      Controls.Add(_scrollBar);
    }

    void ScrollBarVisibleChanged(object sender, EventArgs e)
    {
      // Hiding the bar resets Value, and ScrollBarValueChanged then puts the content panel back at
      // Top 0.
      if(!_scrollBar.Visible) _scrollBar.Value = 0;
    }

    protected override void OnControlRemoved(System.Windows.Forms.ControlEventArgs e)
    {
      base.OnControlRemoved(e);
      _scrollBar.Maximum = Math.Max(0, _contentPanel.Height - base.ClientSize.Height) + _scrollBar.LargeChange;
      _scrollBar.Visible = _scrollBar.Maximum > _scrollBar.LargeChange;
    }

    /// <summary>
    /// Hides the base ClientSize so callers size children to the content panel, which excludes the
    /// scroll bar width.
    /// </summary>
    public new Size ClientSize { get { return _contentPanel.ClientSize; } }

    public void AddControl(Control ctrl)
    {
      if(InvokeRequired)
      {
        // Queues the call on the UI thread and returns at once, so the control may not yet be
        // added when the caller continues.
        BeginInvoke(new MethodOneArgument<Control>(AddControl), new object[] { ctrl });
        return;
      }
      lock(_panelLock)
      {
        _contentPanel.Controls.Add(ctrl);
        // Dictionary.Add throws if the same control is added twice.
        _bottoms.Add(ctrl, ctrl.Bottom);

        ctrl.Move        += OnControlMoveOrSizeChanged;
        ctrl.SizeChanged += OnControlMoveOrSizeChanged;

        SetScrollBarMaximum(ctrl);
      }
    }

    void OnControlMoveOrSizeChanged(object sender, EventArgs e)
    {
      Control ctrl = sender as Control;
      if(ctrl == null) return;
      // Only growth re-sizes the content; a child that moves up or shrinks just has its recorded
      // bottom updated.
      if(_bottoms[ctrl] < ctrl.Bottom) 
      { 
        SetScrollBarMaximum(ctrl);
      }
      _bottoms[ctrl] = ctrl.Bottom;
    }

    void SetScrollBarMaximum(Control ctrl)
    {
      // Content height only grows here: with height 200 and margin 5, a child whose bottom is 150
      // changes nothing.
      if(ctrl.Bottom+_bottomMargin < _contentPanel.Height) return;
      SetScrollBarMaximum(ctrl.Bottom);
    }

    void SetScrollBarMaximum(int ctrlBottom)
    {
      _contentPanel.Height = ctrlBottom+_bottomMargin;
      _scrollBar.Maximum = Math.Max(0, _contentPanel.Height - base.ClientSize.Height) + _scrollBar.LargeChange;
      _scrollBar.Visible = _scrollBar.Maximum > _scrollBar.LargeChange;
    }

    public void ResetScrollBarMaximum()
    {
      // Scans the actual children; with none left, the content height becomes just the margin.
      int maxBottom = 0;
      foreach(Control ctrl in _contentPanel.Controls)
      {
        if(ctrl.Bottom > maxBottom) maxBottom = ctrl.Bottom;
      }
      SetScrollBarMaximum(maxBottom);
    }

    public void RemoveControl(Control ctrl)
    {
      if(InvokeRequired)
      {
        BeginInvoke(new MethodOneArgument<Control>(RemoveControl), new object[] { ctrl });
        return;
      }
      lock(_panelLock)
      {
        int ctrlBottom = ctrl.Bottom;
        _contentPanel.Controls.Remove(ctrl);
        _bottoms.Remove(ctrl);
        ctrl.Move        -= OnControlMoveOrSizeChanged;
        ctrl.SizeChanged -= OnControlMoveOrSizeChanged;
        // A full rescan is needed only when the removed control was the one that set the content
        // height.
        if(_contentPanel.Height == ctrlBottom+_bottomMargin)
        {
          ResetScrollBarMaximum();
        }
      }
    }
    
    void ScrollBarValueChanged(object sender, EventArgs e)
    {
      // A negative Top slides the content panel up within this control.
      _contentPanel.Top = -1*_scrollBar.Value;
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      _scrollBar.Height = base.ClientSize.Height;
      _scrollBar.Maximum = Math.Max(0, _contentPanel.Height - base.ClientSize.Height) + _scrollBar.LargeChange;
      _scrollBar.Left = base.ClientSize.Width - _scrollBar.Width;
      _scrollBar.Visible = _scrollBar.Maximum > _scrollBar.LargeChange;
      _contentPanel.Width = base.ClientSize.Width - _scrollBar.Width;
    }

    protected override void OnControlAdded(ControlEventArgs e)
    {
      if(_contentPanel == e.Control || _scrollBar == e.Control)
      {
        base.OnControlAdded(e); 
      }
      else
      {
        // Children added straight to this control would sit outside the scrolled panel, so only
        // the panel and the bar are accepted.
        throw new NotSupportedException("Use AddControl instead");
      }
    }

    public void ClearContentPanel()
    {
      if(InvokeRequired) 
      { 
        BeginInvoke(new MethodInvoker(ClearContentPanel)); 
        return; 
      }
      lock(_panelLock)
      {
        _contentPanel.SuspendLayout();
        _bottoms.Clear();
        // Copies into an array first because removing from the live collection while enumerating
        // it would change it mid-loop.
        Control[] controls = new Control[_contentPanel.Controls.Count];
        _contentPanel.Controls.CopyTo(controls, 0);
        foreach(Control ctrl in controls)
        {
          _contentPanel.Controls.Remove(ctrl);
          ctrl.Dispose();
        }
        _contentPanel.Controls.Clear();
        _contentPanel.ResumeLayout();
        _contentPanel.Refresh();
        _contentPanel.Height = 0;
        // Maximum is not recomputed here; the Refresh below runs OnSizeChanged, which recomputes
        // it and the bar's visibility.
        _scrollBar.Value = 0;
        Refresh();
      }
    }

    public int ControlCount { get { return GetControlsCount(); } }

    public int GetControlsCount()
    {
      // Invoke blocks until the UI thread returns the count.
      if(InvokeRequired) return (int)Invoke(new FunctionZeroArguments<int>(GetControlsCount));
      return _contentPanel.Controls.Count;
    }

    public Control.ControlCollection ContentControls { get { return _contentPanel.Controls; } }

    public int ContentHeight 
    {
      get { return _contentPanel.Height; }
      set
      {
        lock(_panelLock)
        {
          _contentPanel.Height = value;
          _scrollBar.Maximum = Math.Max(0, _contentPanel.Height - base.ClientSize.Height) + _scrollBar.LargeChange;
          _scrollBar.Visible = _scrollBar.Maximum > _scrollBar.LargeChange;
          // Setting the height also scrolls back to the top.
          _scrollBar.Value = 0;
        }
      }
    }

    public override void Refresh()
    {
      base.Refresh();
      // Re-runs the size logic so bar height, position, Maximum and visibility match the current
      // content.
      OnSizeChanged(null);
    }
  }
}
