using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norlania.GUI
{
  /// <summary>
  /// A panel to display a message, with an optional button.
  /// The button parameters are ButtonCaption and ButtonImage
  /// </summary>
  public class MessagePanel : IxmemexControl
  {

    #region Constructor and Interface

    /// <summary>
    /// Must be called to construct a MessagePanel
    /// </summary>
    public MessagePanel() { }
    /// <summary>
    /// Same as the default constructor, but sets the message text at the same time
    /// </summary>
    public MessagePanel(string message)
    {
      _message = message;
    }

    string _message       = null;  
    string _buttonCaption = null;
    Button _button        = null;
    Label  _label         = null;

    // accessor/mutator for the message property
    public string Message 
    { 
      get { return _message; } 
      set 
      { 
        _message = value; 
        // Before the control is created the value is only stored. OnCreateControl then applies it
        // to the label.
        if(_initialized && _label != null)
        {
          _label.Text = _message;
        }
      }
    }

    // accessor/mutator for the ButtonCaption property
    public string ButtonCaption 
    { 
      get { return _buttonCaption; } 
      set 
      { 
        _buttonCaption = value;
        // Before creation the button is deferred to OnCreateControl. A null or empty caption
        // removes any existing button.
        if(_initialized && !string.IsNullOrEmpty(_buttonCaption))
        {
          CreateButton();
        }
        if(string.IsNullOrEmpty(_buttonCaption) && _button != null)
        {
          this.Controls.Remove(_button);
          _button = null;
        }
      } 
    }

    /// <summary>
    /// ButtonClick is raised when the button of the panel is clicked
    /// </summary>
    public event EventHandler ButtonClick;

    void CreateButton()
    {
      if(_button == null)
      {
        _button = new Button();
        _button.Click += new EventHandler(OnButtonClick);
        _button.Width  = _x100;
        _button.Top    = _y5;
        _button.Height = DpiAwareY(30);
        // The left edge comes from the current width, and the right anchor keeps the button at the
        // right edge on resize.
        _button.Left   = this.Width - _button.Width - _x5;
        _button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        _button.FlatStyle = FlatStyle.Flat;
        _button.FlatAppearance.BorderSize = 0;
        this.Controls.Add(_button);
      }
      _button.Text = _buttonCaption;
    }

    /// <summary>
    /// OnCreateControl is called when the control is initialized. It is the top-level 
    /// call to create the operational part of the control
    /// </summary>
    protected override void OnCreateControl()
    {
      base.OnCreateControl();

      BackColor = Color.FromArgb(255, 255, 100);

      _label = new Label()
      {
        Font         = new Font(Font, FontStyle.Bold),
        AutoSize     = false,
        Text         = _message ?? string.Empty,
        Top          = _y5,
        Left         = _x5,
        Width        = Width - DpiAwareX(110),
        Height       = Height - _y5,
        Anchor       = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
      };

      Controls.Add(_label);

      if(!string.IsNullOrEmpty(_buttonCaption))
      {
        CreateButton();
      }

      // Set last, so that setter calls from here on update the live label and button.
      _initialized = true;
    }

    void OnButtonClick(object sender, EventArgs e)
    {
      ButtonClick?.Invoke(this, e);
    }

    #endregion  // Constructor and Interface

  }
}
