/*
 * Stacks radio buttons inside the scrollable panel, each holding a caller-supplied tag, and
 * reports the checked button by that tag. _top counts text lines used so far, so each button's top
 * and height are whole multiples of _radioButtonHeight. With AutoHeight on, the control height
 * follows the total line count.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Norlania.Library.DataTypes;

namespace Norlania.GUI
{
  /// <summary>
  /// A control to display a list of items, any one of which may be selected
  /// </summary>  
  public class RadioButtonList : NorlaniaScrollablePanel
  {
    private int _radioButtonHeight = 20;    
    private List<RadioButton> _radioButtons = new List<RadioButton>();
    private bool _autoHeight = false;
    /// <summary>
    /// Counts text lines used, not pixels.
    /// </summary>
    private int _top = 0;

    public RadioButtonList()
    {
      _radioButtonHeight = _y20;
    }

    public void Clear()
    {
      // Resetting the line count makes the next Add start at the top again.
      _top = 0;
      ClearContentPanel();
      _radioButtons.Clear();
    }

    public void ClearSelection()
    {
      _radioButtons.ForEach(b => b.Checked = false);
    }

    public void Add(string text, object tag)
    {
      RadioButton radioButton    = new RadioButton();
      radioButton.Text           = text;
      radioButton.Tag            = tag;
      // ClientSize here is the content panel's, so the button width excludes the scroll bar.
      radioButton.Width          = this.ClientSize.Width;
      radioButton.Top            = _top*_radioButtonHeight;
      radioButton.CheckAlign     = System.Drawing.ContentAlignment.TopLeft;
      radioButton.TextAlign      = System.Drawing.ContentAlignment.TopLeft;
      // Multi-line text gets a taller button: two lines at height 20 give 40, and the next button
      // starts two rows lower.
      int lines = StringTools.NumberOfLines(text);
      radioButton.Height         = _radioButtonHeight*lines;
      _top += lines;
      radioButton.Anchor         = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      _radioButtons.Add(radioButton);
      SetHeight();
      AddControl(radioButton);
    }

    public object SelectedItem 
    { 
      get 
      {
        foreach(RadioButton radioButton in _radioButtons)
        {
          if(radioButton.Checked)
          {
            return radioButton.Tag;
          }
        }
        return null;
      }
    }

    public bool CheckItem(object tag)
    {
      if(tag == null) throw new ArgumentNullException("tag");
      foreach(RadioButton radioButton in _radioButtons)
      {
        // Matches by reference or Equals; only the first matching button is checked.
        if(radioButton.Tag == tag || tag.Equals(radioButton.Tag))
        {
          radioButton.Checked = true;
          return true;
        }
      }
      return false;
    }

    public ICollection<RadioButton> RadioButtons { get { return _radioButtons; } }

    public bool IsChecked 
    {
      get
      {
        foreach(RadioButton radioButton in _radioButtons)
        {
          if(radioButton.Checked) return true;
        }
        return false;
      }
    }

    public bool AutoHeight
    {
      get { return _autoHeight; }
      set
      {
        _autoHeight = value;
        SetHeight();
      }
    }

    private void SetHeight()
    {
      if(_autoHeight)
      {
        // Three lines at 20 each give 60, plus _y10.
        this.Height = (this._top*_radioButtonHeight) + _y10;
      }
    }    
  }
}
